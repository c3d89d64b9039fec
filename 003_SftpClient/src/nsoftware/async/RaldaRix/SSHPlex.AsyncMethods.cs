/*
 * Exposes SSHPlex's SSH and SFTP operations as awaitable methods that hand each call to the engine
 * held in obj. Each method runs RTKCheck and, unless the component is disposed, waits on a guard
 * kept for that operation alone. It then stores the caller's token on the engine, awaits the
 * engine call and returns its result unchanged. Once the try is entered, finally puts
 * CancellationToken.None back and releases the guard. ConfigAsync answers four fixed keys before
 * any of these steps.
 */
namespace nsoftware.@async.RaldaRix {
    using System;
    using System.Threading;
    
    using nsoftware.async.RaldaRix;
    using System.Diagnostics.CodeAnalysis;
    using System.Threading.Tasks;
    
    #region class SSHPlex
    public partial class SSHPlex : System.ComponentModel.Component, SftpClient.ISftpEventSink, SftpClient.ISshEvents {

      /// <summary>
      /// Each public operation below follows the same pattern: check, await its own guard, set the
      /// token on the shared engine, call it, then wrap SshException as RaldaRixException. Only
      /// same-named operations are serialized against each other. Different operations can overlap,
      /// and they all share the engine's single token slot.
      /// </summary>
      public async Task<bool> CheckFileExistsAsync(CancellationToken cancellationToken) {
        // RTKCheck runs before the guard is taken, so if it throws, nothing has been waited on and
        // nothing needs releasing.
        RTKCheck();
        // When disposed is true the wait is skipped; the Release in finally tests the same flag,
        // so a disposed instance neither waits nor releases.
        if (!disposed) await CheckFileExistsGuard.WaitAsync(cancellationToken).ConfigureAwait(continueOnCapturedContext: false);
        try {
          obj.SetCancellationToken(cancellationToken);
          // The engine's boolean is returned as is. Only SshException is caught below, so any
          // other exception type passes through unwrapped.
          bool result = await obj.h().ConfigureAwait(continueOnCapturedContext: false);
          return result;
        }
        catch (SftpClient.SshException ex) {
          // Cancellation is checked before wrapping, so a cancelled call can surface as a
          // cancellation rather than as RaldaRixException.
          CheckCancelException(ex);
          throw new RaldaRixException(ex, "SSHPlex");
        }
        finally {
          // After this reset the finished call's token is no longer held on the engine.
          obj.SetCancellationToken(System.Threading.CancellationToken.None);
          // This release pairs with the wait above. The wait stands before the try, so a wait
          // that throws because the token was already cancelled releases nothing.
          if (!disposed) CheckFileExistsGuard.Release();
        }
      }

      public async Task<string> ConfigAsync(string configurationString, CancellationToken cancellationToken) {
        // A null configurationString matches no case here and fails the null test below, so it
        // reaches the engine call unchanged.
        switch (configurationString) {
        // These four keys return before RTKCheck, the guard and the token are touched, and the
        // cancellationToken is ignored for them.
        case "NodeID":
          return SftpClient.EE.y();
        case "BuildInfo":
          return "24.0.9045";
        case "MajorVersion":
          return "24";
        case "LicenseInfo":
          return SftpClient.LicenseKeyReader.j(20, typeof(SSHPlex), runtimeKey, "");
        }
        // Example: " usefipscompliantapi=true" trims to a case-insensitive prefix match and has
        // '=' at a positive index, so G runs; plain "UseFIPSCompliantAPI" has no '=' and skips it.
        // Either way the string still goes on to the engine.
        if (configurationString != null && configurationString.Trim().StartsWith("UseFIPSCompliantAPI", StringComparison.CurrentCultureIgnoreCase) && (configurationString.IndexOf('=') > 0)) {
          SftpClient.LicenseKeyReader.G(runtimeKey);
        }
        RTKCheck();
        if (!disposed) await ConfigGuard.WaitAsync(cancellationToken).ConfigureAwait(continueOnCapturedContext: false);
        try {
          obj.SetCancellationToken(cancellationToken);
          // Every other string, including the FIPS setting above, is passed whole to the engine,
          // and the engine's string reply is returned.
          string result = await obj.GetConfigAsync(configurationString).ConfigureAwait(continueOnCapturedContext: false);
          return result;
        }
        catch (SftpClient.SshException ex) {
          CheckCancelException(ex);
          throw new RaldaRixException(ex, "SSHPlex");
        }
        finally {
          obj.SetCancellationToken(System.Threading.CancellationToken.None);
          if (!disposed) ConfigGuard.Release();
        }
      }

      public async Task ConnectAsync(CancellationToken cancellationToken) {
        RTKCheck();
        // Connect and disconnect each have their own guard, so a DisconnectAsync call does not
        // wait for a ConnectAsync that is still running.
        if (!disposed) await ConnectGuard.WaitAsync(cancellationToken).ConfigureAwait(continueOnCapturedContext: false);
        try {
          obj.SetCancellationToken(cancellationToken);
          await obj.BO().ConfigureAwait(continueOnCapturedContext: false);
        }
        catch (SftpClient.SshException ex) {
          CheckCancelException(ex);
          throw new RaldaRixException(ex, "SSHPlex");
        }
        finally {
          obj.SetCancellationToken(System.Threading.CancellationToken.None);
          if (!disposed) ConnectGuard.Release();
        }
      }

      public async Task<string> CreateFileAsync(string fileName, CancellationToken cancellationToken) {
        RTKCheck();
        if (!disposed) await CreateFileGuard.WaitAsync(cancellationToken).ConfigureAwait(continueOnCapturedContext: false);
        try {
          obj.SetCancellationToken(cancellationToken);
          // fileName is passed on without any check here, and the engine's string is returned
          // unchanged.
          string result = await obj.pk(fileName).ConfigureAwait(continueOnCapturedContext: false);
          return result;
        }
        catch (SftpClient.SshException ex) {
          CheckCancelException(ex);
          throw new RaldaRixException(ex, "SSHPlex");
        }
        finally {
          obj.SetCancellationToken(System.Threading.CancellationToken.None);
          if (!disposed) CreateFileGuard.Release();
        }
      }

      public async Task<string> DeleteFileAsync(string fileName, CancellationToken cancellationToken) {
        RTKCheck();
        if (!disposed) await DeleteFileGuard.WaitAsync(cancellationToken).ConfigureAwait(continueOnCapturedContext: false);
        try {
          obj.SetCancellationToken(cancellationToken);
          string result = await obj.pQ(fileName).ConfigureAwait(continueOnCapturedContext: false);
          return result;
        }
        catch (SftpClient.SshException ex) {
          CheckCancelException(ex);
          throw new RaldaRixException(ex, "SSHPlex");
        }
        finally {
          obj.SetCancellationToken(System.Threading.CancellationToken.None);
          if (!disposed) DeleteFileGuard.Release();
        }
      }

      public async Task DisconnectAsync(CancellationToken cancellationToken) {
        RTKCheck();
        if (!disposed) await DisconnectGuard.WaitAsync(cancellationToken).ConfigureAwait(continueOnCapturedContext: false);
        try {
          obj.SetCancellationToken(cancellationToken);
          await obj.BT().ConfigureAwait(continueOnCapturedContext: false);
        }
        catch (SftpClient.SshException ex) {
          CheckCancelException(ex);
          throw new RaldaRixException(ex, "SSHPlex");
        }
        finally {
          obj.SetCancellationToken(System.Threading.CancellationToken.None);
          if (!disposed) DisconnectGuard.Release();
        }
      }

      public async Task DoEventsAsync(CancellationToken cancellationToken) {
        RTKCheck();
        if (!disposed) await DoEventsGuard.WaitAsync(cancellationToken).ConfigureAwait(continueOnCapturedContext: false);
        try {
          obj.SetCancellationToken(cancellationToken);
          // RunAsync is awaited under the DoEvents guard, so while the component is not disposed,
          // a second DoEventsAsync waits until the first finishes.
          await obj.RunAsync().ConfigureAwait(continueOnCapturedContext: false);
        }
        catch (SftpClient.SshException ex) {
          CheckCancelException(ex);
          throw new RaldaRixException(ex, "SSHPlex");
        }
        finally {
          obj.SetCancellationToken(System.Threading.CancellationToken.None);
          if (!disposed) DoEventsGuard.Release();
        }
      }

      public async Task<string> DownloadAsync(CancellationToken cancellationToken) {
        RTKCheck();
        if (!disposed) await DownloadGuard.WaitAsync(cancellationToken).ConfigureAwait(continueOnCapturedContext: false);
        try {
          obj.SetCancellationToken(cancellationToken);
          string result = await obj.KT().ConfigureAwait(continueOnCapturedContext: false);
          return result;
        }
        catch (SftpClient.SshException ex) {
          CheckCancelException(ex);
          throw new RaldaRixException(ex, "SSHPlex");
        }
        finally {
          obj.SetCancellationToken(System.Threading.CancellationToken.None);
          if (!disposed) DownloadGuard.Release();
        }
      }

      public async Task<string> ExecuteAsync(string command, CancellationToken cancellationToken) {
        RTKCheck();
        if (!disposed) await ExecuteGuard.WaitAsync(cancellationToken).ConfigureAwait(continueOnCapturedContext: false);
        try {
          obj.SetCancellationToken(cancellationToken);
          // command goes to the engine exactly as given.
          string result = await obj.yu(command).ConfigureAwait(continueOnCapturedContext: false);
          return result;
        }
        catch (SftpClient.SshException ex) {
          CheckCancelException(ex);
          throw new RaldaRixException(ex, "SSHPlex");
        }
        finally {
          obj.SetCancellationToken(System.Threading.CancellationToken.None);
          if (!disposed) ExecuteGuard.Release();
        }
      }

      public async Task InterruptAsync(CancellationToken cancellationToken) {
        RTKCheck();
        // With its own guard, InterruptAsync can run while another operation holds its guard. Its
        // token then replaces that operation's token in the engine's slot, and its finally leaves
        // None there.
        if (!disposed) await InterruptGuard.WaitAsync(cancellationToken).ConfigureAwait(continueOnCapturedContext: false);
        try {
          obj.SetCancellationToken(cancellationToken);
          await obj.TE().ConfigureAwait(continueOnCapturedContext: false);
        }
        catch (SftpClient.SshException ex) {
          CheckCancelException(ex);
          throw new RaldaRixException(ex, "SSHPlex");
        }
        finally {
          obj.SetCancellationToken(System.Threading.CancellationToken.None);
          if (!disposed) InterruptGuard.Release();
        }
      }

    }
    #endregion
    #pragma warning restore 1591
}
