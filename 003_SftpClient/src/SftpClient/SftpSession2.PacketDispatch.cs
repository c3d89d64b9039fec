/*
 * Runs the packet pump and the awaitable request helpers for an SFTP channel. UploadChunkAsync and
 * DownloadChunkAsync queue an operation, then await CloseAsync in a loop until its ErrorCode
 * becomes 99; if the channel or session drops first, they remove the operation and rethrow.
 * ProcessPacketsAsync first routes each pending reply packet to the operation whose request IDs
 * contain it. It then dispatches every operation by Status and ends with RunOperationLoopAsync.
 * The closing flag keeps a second caller out while a pass runs.
 */
using System;
using System.Windows.Forms;
using nsoftware.RaldaRix;

namespace SftpClient  {
  internal sealed partial class SftpSession2 : SshChannel
  {
    /// <summary>
    /// Completes only once ErrorCode reaches 99. Each pass rechecks the channel and session state,
    /// so a lost connection ends the wait with an SshException instead of looping.
    /// </summary>
    private async System.Threading.Tasks.Task UploadChunkAsync(string i, string h, long d, int a, byte[] b)
    {
        SftpConnection c = QueueUpload(i, h, d, a, b);
        SshException f = null;
        try
        {
          while (c.ErrorCode != 99)
          {
            if (this.IsCloseSent()) throw new SshException("Channel is closed.");
            if (!this.GetSession().Tw()) throw new SshException("Connection disconnected.");
            await this.CloseAsync();
          }
        }
        catch (SshException g)
        {
          f = g;
          // Removing the operation keeps a failed request out of the list that ProcessPacketsAsync
          // walks.
          RemoveOperation(c);
          throw f;
        }
    }
    private async System.Threading.Tasks.Task<int> DownloadChunkAsync(string i, string h, long d, int a, byte[] b)
    {
        SftpConnection c = QueueDownload(i, h, d, a, b);
        SshException f = null;
        try
        {
          while (c.ErrorCode != 99)
          {
            if (this.IsCloseSent()) throw new SshException("Channel is closed.");
            if (!this.GetSession().Tw()) throw new SshException("Connection disconnected.");
            await this.CloseAsync();
          }
        }
        catch (SshException g)
        {
          f = g;
          RemoveOperation(c);
          throw f;
        }
        // On success, the operation's Retries value becomes the method's int result.
        return c.Retries;
    }
    private async System.Threading.Tasks.Task<string> GetBannerAsync(bool useCache)
    {
        SftpConnection j = CreateRequest(14);
        // With useCache, the request is created but never dispatched, and its Banner is returned.
        // Otherwise the request is dispatched and an empty string is returned.
        if (useCache) return j.Banner;
        await this.DispatchAsync(j);
        return "";
    }
    private async System.Threading.Tasks.Task ChangeDirectoryAsync(string an)
    {
        // A null or empty path becomes "." before it is joined with localRoot.
        if (an == null || an == "") an = ".";
        if (!StringUtil.yi(this.localRoot)) an = FileProtocol.BuildFullPath(this.streamMode, this.localRoot, an);
        // The server resolves the path only when a session exists, passes Tw, and strictLogin is
        // set. A trailing slash is added first.
        if (GetSession() != null && GetSession().Tw() && this.strictLogin) an = await this.ResolvePathAsync(this.EnsureTrailingSlash(an));
        this.SetLocalRoot(an);
    }
    private async System.Threading.Tasks.Task ProcessPacketsAsync ()
    {
      if (this.GetSession() == null) return;
      // A pass is already running, so this call waits 20 on syncLock and returns, leaving the
      // queued packets to that pass.
      if (this.closing)
      {
        await Utilities.Delay(this.syncLock, 20);
        return;
      }
      this.closing = true;
      var a = true;
      try
      {
        while (this.GetPendingPacketCount() > 0)
        {
          PacketBuffer packet;
          packet = this.PeekPacket();
          this.DequeuePacket();
          // The int at offset 1 is matched against each operation's request IDs. A packet that
          // matches none is dequeued and dropped.
          var replyId = packet.ReadIntAt(1);
          for (int i = 0; i < this.GetOperationCount(); i++)
          {
            SftpConnection c = this.GetOperation(i);
            if (!c.ContainsRequestId(replyId)) continue;
          
            c.EnqueuePacket(packet);
            if (c.Status == 19)
            {
              await this.SendAndWaitAsync(c);
            }
        
            break;
          }
          packet = null;
        }
        // Walking from the end means that removing the operation at j leaves the indexes still to
        // visit unchanged.
        int j = this.GetOperationCount() - 1;
        while (j >= 0)
        {
          var op = this.GetOperation(j);
          // A stored Failure is copied into every operation before its handler runs. It is cleared
          // after the loop.
          if (this.Failure != null) op.LastException = this.Failure;
          switch (op.Status)
          {
            case 18:
              // A false result from opening or closing a file marks the pass as incomplete, which
              // leads to a delayed OnTick at the end.
              if (!await this.TryOpenFileAsync(op)) a = false;
              break;
            case 17:
              if (!await this.TryCloseFileAsync(op)) a = false;
              break;
            case 4:
            case 5:
              await this.ProcessPortAsync(op);
              break;
            case 3:
              await this.ProcessPasvAsync(op);
              break;
            case 14:
              await this.ExecuteOperationAsync(op);
              break;
            case 6:
              await this.ProcessUploadAsync(op);
              break;
            case 8:
              await this.ProcessListAsync(op);
              break;
            case 9:
              await this.ProcessRenameAsync(op);
              break;
            case 10:
              await this.ProcessMkdirAsync(op);
              break;
            case 7:
              await this.ProcessDownloadAsync(op);
              break;
            case 12:
              await this.ProcessDeleteAsync(op);
              break;
            case 20:
              await this.HandleErrorAsync(op);
              break;
            case 13:
              await this.FinishOperationAsync(op);
              break;
            case 21:
              await this.ProcessChmodAsync(op);
              break;
            case 22:
              await this.SendRequestAsync(op);
              break;
            case 16:
              await this.ProcessCloseAsync(op);
              break;
            case 23:
              await this.ProcessSymlinkAsync(op);
              break;
            case 24:
              await this.ProcessTransferAsync(op);
              break;
            case 25:
              await this.ProcessSeekAsync(op);
              break;
          }
          op = null;
          j--;
        }
        this.Failure = null;
        await this.RunOperationLoopAsync();
      }
      finally
      {
        // The flag is reset even if a handler throws, so later calls are not turned away.
        this.closing = false;
      }
      if (!a)
      {
        await Utilities.Delay(this.syncLock, 20);
        this.OnTick();
      }
    }
  }
}
