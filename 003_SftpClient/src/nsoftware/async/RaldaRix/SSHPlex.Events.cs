/*
 * Raises the component's events on behalf of its session object obj and exposes that object's
 * settings as designer-visible properties. Each Fire method builds an event-args object, takes the
 * charset from the session, and then does one of two things: it calls the handler directly, or,
 * when InvokeThrough names a context other than the current one, it posts the handler there
 * through InvokeEvent and waits for it to finish. An exception thrown by a handler is wrapped in
 * an SshException with code -1, passed to the Error event by ReportEventError, and stored on the
 * session with SetError. Values a handler may change arrive as one-element arrays and are copied
 * back after the call. The event accessors swap their delegate fields with a lock-free
 * compare-and-swap loop, and most property accessors translate SshException into
 * RaldaRixException.
 */
namespace nsoftware.@async.RaldaRix {
   public partial class SSHPlex : System.ComponentModel.Component, nsoftware.async.RaldaRix.SftpClient.ISftpEventSink, nsoftware.async.RaldaRix.SftpClient.ISshEvents
   {
      #region Event Firing Methods
      /// <summary>
      /// Lets a StartTransfer handler see a transfer before it begins and replace the permissions
      /// it will use. filePermissions is a one-element in/out slot: element 0 goes into the args
      /// and the handler's value is written back to it. An empty array throws
      /// IndexOutOfRangeException before the try block, so that error reaches the caller rather
      /// than the Error event.
      /// </summary>
      [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
      public void FireStartTransfer(string operationId, int direction, string localFile, string remoteFile, string remotePath, string[] filePermissions) {

         // With no subscriber, no args are built and filePermissions is returned untouched, so the
         // caller keeps its own value.
         if (startTransferHandler != null) {
            SSHPlexStartTransferEventArgs e = new SSHPlexStartTransferEventArgs();
            // The charset travels with the args so the args can turn the raw byte fields into
            // strings. The cast is outside the try block, so a failure here is not routed through
            // ReportEventError.
            e.Charset = ((nsoftware.async.RaldaRix.SftpClient.SessionBase) obj).GetCharset();
            e._OperationId = operationId;
            e._Direction = direction;
            e._LocalFile = localFile;
            e._RemoteFile = remoteFile;
            e._RemotePath = remotePath;
            e._FilePermissions = filePermissions[0];
            try {
               // Example: if InvokeThrough is null, or the raising thread is already running on
               // that context, the handler runs inline on the raising thread. Only a different
               // context triggers the post-and-wait path, which avoids a thread waiting on a post
               // that only it could run.
               if (invoker != null && invoker != System.Threading.SynchronizationContext.Current) {
                  InvokeEvent(startTransferHandler, e);
               }
               else {
                  startTransferHandler(this, e);
               }
            } catch (System.Exception ex) {
               // Code -1 marks the failure as coming from a handler rather than from the protocol.
               // The handler's own message is appended, so the Error event shows what went wrong
               // inside user code.
               nsoftware.async.RaldaRix.SftpClient.SshException ce = new nsoftware.async.RaldaRix.SftpClient.SshException(ex, -1, "An unhandled error occurred in the StartTransfer event handler: " + ex.Message);
               // The Error event is raised before the session records the error. A throwing Error
               // handler therefore leaves this catch block before SetError is reached.
               ReportEventError(ce);
               obj.SetError(ce);
            }
            // Runs after the catch as well. A permissions value the handler set before it threw is
            // still copied back and used.
            filePermissions[0] = e._FilePermissions;
         }
      }

      [System.ComponentModel.Description("Fired when data (complete lines) come in through stderr.")]
      public event System.EventHandler<SSHPlexStderrEventArgs> OnStderr {
         // Lock-free add: take a snapshot, build the combined list, and store it only if the field
         // still holds the snapshot. CompareExchange returns the value it found. If another thread
         // changed the field in between, that value becomes the new snapshot and the combine is
         // redone. Example: two threads both read null; one swap succeeds, and the other sees a
         // non-null return and retries, combining onto the winner's delegate.
         add {
            System.EventHandler<SSHPlexStderrEventArgs> delegA = stderrHandler;
            while (true) {
               System.EventHandler<SSHPlexStderrEventArgs> delegB = delegA;
               System.EventHandler<SSHPlexStderrEventArgs> delegC = (System.EventHandler<SSHPlexStderrEventArgs>) System.Delegate.Combine(delegB, value);
               delegA = System.Threading.Interlocked.CompareExchange(ref stderrHandler, delegC, delegB);
               if (delegA == delegB) break;
            }
         }
         // Same retry loop as add, but using Delegate.Remove. Removing a handler that is not
         // subscribed yields the same list, so the swap still succeeds on the first pass and the
         // field is unchanged.
         remove {
            System.EventHandler<SSHPlexStderrEventArgs> delegA = stderrHandler;
            while (true) {
               System.EventHandler<SSHPlexStderrEventArgs> delegB = delegA;
               System.EventHandler<SSHPlexStderrEventArgs> delegC = (System.EventHandler<SSHPlexStderrEventArgs>) System.Delegate.Remove(delegB, value);
               delegA = System.Threading.Interlocked.CompareExchange(ref stderrHandler, delegC, delegB);
               if (delegA == delegB) break;
            }
         }
      }
      [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
      public void FireStderr(string operationId, byte[] text) {

         // Stderr text reaches the handler as raw bytes in _TextB, with the session charset set
         // alongside so the args can decode it. The error path matches FireStartTransfer, with no
         // values written back.
         if (stderrHandler != null) {
            SSHPlexStderrEventArgs e = new SSHPlexStderrEventArgs();
            e.Charset = ((nsoftware.async.RaldaRix.SftpClient.SessionBase) obj).GetCharset();
            e._OperationId = operationId;
            e._TextB = text;
            try {
               if (invoker != null && invoker != System.Threading.SynchronizationContext.Current) {
                  InvokeEvent(stderrHandler, e);
               }
               else {
                  stderrHandler(this, e);
               }
            } catch (System.Exception ex) {
               nsoftware.async.RaldaRix.SftpClient.SshException ce = new nsoftware.async.RaldaRix.SftpClient.SshException(ex, -1, "An unhandled error occurred in the Stderr event handler: " + ex.Message);
               ReportEventError(ce);
               obj.SetError(ce);
            }
         }
      }

      [System.ComponentModel.Description("Fired when data (complete lines) come in through stdout.")]
      public event System.EventHandler<SSHPlexStdoutEventArgs> OnStdout {
         add {
            System.EventHandler<SSHPlexStdoutEventArgs> delegA = stdoutHandler;
            while (true) {
               System.EventHandler<SSHPlexStdoutEventArgs> delegB = delegA;
               System.EventHandler<SSHPlexStdoutEventArgs> delegC = (System.EventHandler<SSHPlexStdoutEventArgs>) System.Delegate.Combine(delegB, value);
               delegA = System.Threading.Interlocked.CompareExchange(ref stdoutHandler, delegC, delegB);
               if (delegA == delegB) break;
            }
         }
         remove {
            System.EventHandler<SSHPlexStdoutEventArgs> delegA = stdoutHandler;
            while (true) {
               System.EventHandler<SSHPlexStdoutEventArgs> delegB = delegA;
               System.EventHandler<SSHPlexStdoutEventArgs> delegC = (System.EventHandler<SSHPlexStdoutEventArgs>) System.Delegate.Remove(delegB, value);
               delegA = System.Threading.Interlocked.CompareExchange(ref stdoutHandler, delegC, delegB);
               if (delegA == delegB) break;
            }
         }
      }
      [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
      public void FireStdout(string operationId, byte[] text) {

         // Mirrors FireStderr for the stdout stream. Only the args type, the handler field and the
         // message text differ.
         if (stdoutHandler != null) {
            SSHPlexStdoutEventArgs e = new SSHPlexStdoutEventArgs();
            e.Charset = ((nsoftware.async.RaldaRix.SftpClient.SessionBase) obj).GetCharset();
            e._OperationId = operationId;
            e._TextB = text;
            try {
               if (invoker != null && invoker != System.Threading.SynchronizationContext.Current) {
                  InvokeEvent(stdoutHandler, e);
               }
               else {
                  stdoutHandler(this, e);
               }
            } catch (System.Exception ex) {
               nsoftware.async.RaldaRix.SftpClient.SshException ce = new nsoftware.async.RaldaRix.SftpClient.SshException(ex, -1, "An unhandled error occurred in the Stdout event handler: " + ex.Message);
               ReportEventError(ce);
               obj.SetError(ce);
            }
         }
      }

      [System.ComponentModel.Description("Fired during file download/upload.")]
      public event System.EventHandler<SSHPlexTransferEventArgs> OnTransfer {
         add {
            System.EventHandler<SSHPlexTransferEventArgs> delegA = transferHandler;
            while (true) {
               System.EventHandler<SSHPlexTransferEventArgs> delegB = delegA;
               System.EventHandler<SSHPlexTransferEventArgs> delegC = (System.EventHandler<SSHPlexTransferEventArgs>) System.Delegate.Combine(delegB, value);
               delegA = System.Threading.Interlocked.CompareExchange(ref transferHandler, delegC, delegB);
               if (delegA == delegB) break;
            }
         }
         remove {
            System.EventHandler<SSHPlexTransferEventArgs> delegA = transferHandler;
            while (true) {
               System.EventHandler<SSHPlexTransferEventArgs> delegB = delegA;
               System.EventHandler<SSHPlexTransferEventArgs> delegC = (System.EventHandler<SSHPlexTransferEventArgs>) System.Delegate.Remove(delegB, value);
               delegA = System.Threading.Interlocked.CompareExchange(ref transferHandler, delegC, delegB);
               if (delegA == delegB) break;
            }
         }
      }
      /// <summary>
      /// Reports transfer progress and lets a handler stop the transfer. cancel is a one-element
      /// in/out slot. Its current value seeds e._Cancel, so a true already set by the caller stays
      /// true unless a handler clears it. An empty cancel array throws before the try block.
      /// </summary>
      [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
      public void FireTransfer(string operationId, int direction, string localFile, string remoteFile, string remotePath, long bytesTransferred, int percentDone, byte[] text, bool[] cancel) {

         if (transferHandler != null) {
            SSHPlexTransferEventArgs e = new SSHPlexTransferEventArgs();
            e.Charset = ((nsoftware.async.RaldaRix.SftpClient.SessionBase) obj).GetCharset();
            e._OperationId = operationId;
            e._Direction = direction;
            e._LocalFile = localFile;
            e._RemoteFile = remoteFile;
            e._RemotePath = remotePath;
            e._BytesTransferred = bytesTransferred;
            e._PercentDone = percentDone;
            e._TextB = text;
            // Seeding from cancel[0] rather than false means one handler invocation sees any
            // cancel request recorded earlier in the same slot.
            e._Cancel = cancel[0];
            try {
               if (invoker != null && invoker != System.Threading.SynchronizationContext.Current) {
                  InvokeEvent(transferHandler, e);
               }
               else {
                  transferHandler(this, e);
               }
            } catch (System.Exception ex) {
               nsoftware.async.RaldaRix.SftpClient.SshException ce = new nsoftware.async.RaldaRix.SftpClient.SshException(ex, -1, "An unhandled error occurred in the Transfer event handler: " + ex.Message);
               ReportEventError(ce);
               obj.SetError(ce);
            }
            // Written back even when the handler threw, so a cancel set before the exception still
            // takes effect for the caller that reads cancel[0].
            cancel[0] = e._Cancel;
         }
      }

      [System.ComponentModel.Description("Fired when a UpdateFileAttributes operation completes (or fails).")]
      public event System.EventHandler<SSHPlexUpdateFileAttributesCompleteEventArgs> OnUpdateFileAttributesComplete {
         add {
            System.EventHandler<SSHPlexUpdateFileAttributesCompleteEventArgs> delegA = updateFileAttributesCompleteHandler;
            while (true) {
               System.EventHandler<SSHPlexUpdateFileAttributesCompleteEventArgs> delegB = delegA;
               System.EventHandler<SSHPlexUpdateFileAttributesCompleteEventArgs> delegC = (System.EventHandler<SSHPlexUpdateFileAttributesCompleteEventArgs>) System.Delegate.Combine(delegB, value);
               delegA = System.Threading.Interlocked.CompareExchange(ref updateFileAttributesCompleteHandler, delegC, delegB);
               if (delegA == delegB) break;
            }
         }
         remove {
            System.EventHandler<SSHPlexUpdateFileAttributesCompleteEventArgs> delegA = updateFileAttributesCompleteHandler;
            while (true) {
               System.EventHandler<SSHPlexUpdateFileAttributesCompleteEventArgs> delegB = delegA;
               System.EventHandler<SSHPlexUpdateFileAttributesCompleteEventArgs> delegC = (System.EventHandler<SSHPlexUpdateFileAttributesCompleteEventArgs>) System.Delegate.Remove(delegB, value);
               delegA = System.Threading.Interlocked.CompareExchange(ref updateFileAttributesCompleteHandler, delegC, delegB);
               if (delegA == delegB) break;
            }
         }
      }
      /// <summary>
      /// Delivers the outcome of an attribute update, with errorCode and errorDescription passed
      /// straight through from the caller. No values are written back, so the handler can only
      /// observe.
      /// </summary>
      [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
      public void FireUpdateFileAttributesComplete(string operationId, int errorCode, string errorDescription, string remoteFile, string remotePath) {

         if (updateFileAttributesCompleteHandler != null) {
            SSHPlexUpdateFileAttributesCompleteEventArgs e = new SSHPlexUpdateFileAttributesCompleteEventArgs();
            e.Charset = ((nsoftware.async.RaldaRix.SftpClient.SessionBase) obj).GetCharset();
            e._OperationId = operationId;
            e._ErrorCode = errorCode;
            e._ErrorDescription = errorDescription;
            e._RemoteFile = remoteFile;
            e._RemotePath = remotePath;
            try {
               if (invoker != null && invoker != System.Threading.SynchronizationContext.Current) {
                  InvokeEvent(updateFileAttributesCompleteHandler, e);
               }
               else {
                  updateFileAttributesCompleteHandler(this, e);
               }
            } catch (System.Exception ex) {
               nsoftware.async.RaldaRix.SftpClient.SshException ce = new nsoftware.async.RaldaRix.SftpClient.SshException(ex, -1, "An unhandled error occurred in the UpdateFileAttributesComplete event handler: " + ex.Message);
               ReportEventError(ce);
               obj.SetError(ce);
            }
         }
      }

      [System.ComponentModel.Description("Fired when an Upload operation completes (or fails).")]
      public event System.EventHandler<SSHPlexUploadCompleteEventArgs> OnUploadComplete {
         add {
            System.EventHandler<SSHPlexUploadCompleteEventArgs> delegA = uploadCompleteHandler;
            while (true) {
               System.EventHandler<SSHPlexUploadCompleteEventArgs> delegB = delegA;
               System.EventHandler<SSHPlexUploadCompleteEventArgs> delegC = (System.EventHandler<SSHPlexUploadCompleteEventArgs>) System.Delegate.Combine(delegB, value);
               delegA = System.Threading.Interlocked.CompareExchange(ref uploadCompleteHandler, delegC, delegB);
               if (delegA == delegB) break;
            }
         }
         remove {
            System.EventHandler<SSHPlexUploadCompleteEventArgs> delegA = uploadCompleteHandler;
            while (true) {
               System.EventHandler<SSHPlexUploadCompleteEventArgs> delegB = delegA;
               System.EventHandler<SSHPlexUploadCompleteEventArgs> delegC = (System.EventHandler<SSHPlexUploadCompleteEventArgs>) System.Delegate.Remove(delegB, value);
               delegA = System.Threading.Interlocked.CompareExchange(ref uploadCompleteHandler, delegC, delegB);
               if (delegA == delegB) break;
            }
         }
      }
      /// <summary>
      /// Same shape as FireUpdateFileAttributesComplete, plus the local file path. The args carry
      /// both ends of the upload along with the result code and text.
      /// </summary>
      [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
      public void FireUploadComplete(string operationId, int errorCode, string errorDescription, string localFile, string remoteFile, string remotePath) {

         if (uploadCompleteHandler != null) {
            SSHPlexUploadCompleteEventArgs e = new SSHPlexUploadCompleteEventArgs();
            e.Charset = ((nsoftware.async.RaldaRix.SftpClient.SessionBase) obj).GetCharset();
            e._OperationId = operationId;
            e._ErrorCode = errorCode;
            e._ErrorDescription = errorDescription;
            e._LocalFile = localFile;
            e._RemoteFile = remoteFile;
            e._RemotePath = remotePath;
            try {
               if (invoker != null && invoker != System.Threading.SynchronizationContext.Current) {
                  InvokeEvent(uploadCompleteHandler, e);
               }
               else {
                  uploadCompleteHandler(this, e);
               }
            } catch (System.Exception ex) {
               nsoftware.async.RaldaRix.SftpClient.SshException ce = new nsoftware.async.RaldaRix.SftpClient.SshException(ex, -1, "An unhandled error occurred in the UploadComplete event handler: " + ex.Message);
               ReportEventError(ce);
               obj.SetError(ce);
            }
         }
      }
      #endregion
      
      /// <summary>
      /// Turns an SshException into Error event args using its code and description. The Error
      /// handler is called directly on the current thread, not through InvokeThrough. Its
      /// exceptions are not caught here. With no Error subscriber, nothing is reported, and the
      /// caller still goes on to SetError.
      /// </summary>
      private void ReportEventError(nsoftware.async.RaldaRix.SftpClient.SshException ce) {
         if (errorHandler != null) {
            SSHPlexErrorEventArgs e = new SSHPlexErrorEventArgs();
            e._ErrorCode = ce.GetCode(); e._Description = ce.GetDescription();
            errorHandler(this, e);
         }
      }


      /// <summary>
      /// Storing a context changes only later Fire calls. A Fire call already waiting in
      /// InvokeEvent keeps the context it started with. Null makes handlers run on whichever thread
      /// raises the event.
      /// </summary>
      [System.ComponentModel.Browsable(true)]
      [System.ComponentModel.DefaultValue(null)]
      [System.ComponentModel.Description("If set to a valid Control, all event calls are synchronized through it.")]
      public System.Threading.SynchronizationContext InvokeThrough {
         get { return invoker; }
         set { invoker = value; } 
      }
      /// <summary>
      /// Runs one handler on the invoker context and blocks the raising thread until it has
      /// finished. The syncObj lock is held for the whole wait, so raises going through this path
      /// are handled one at a time. finished and error are locals captured by the posted delegate,
      /// and they carry the result back across threads. If the context never runs the posted
      /// callback, the loop below does not end.
      /// </summary>
      private void InvokeEvent(System.Delegate onEventDelegate, object onEventArgs) {
         lock(syncObj) {
            bool finished = false;
            System.Exception error = null;
            invoker.Post(delegate(object state) {
               try {
                  // DynamicInvoke runs on the context's thread. An exception there is kept and
                  // thrown again on the waiting thread, so the catch in the Fire method sees it.
                  onEventDelegate.DynamicInvoke(new object[] {this, onEventArgs});
               } catch (System.Exception ex) {
                  // DynamicInvoke wraps a handler's exception in TargetInvocationException.
                  // Unwrapping it lets the Fire method's message quote the handler's real error
                  // instead of the reflection wrapper.
                  error = (ex is System.Reflection.TargetInvocationException && ex.InnerException != null) ? ex.InnerException : ex;
               } finally {
                  // Set in finally so the waiting loop ends whether the handler returned or threw.
                  finished = true;
               }
            }, null);

            // Polls finished, calling Utilities.Delay with syncObj and 10 between checks, until
            // the posted delegate sets it.
            while (!finished)
               nsoftware.async.RaldaRix.SftpClient.Utilities.Delay(syncObj, 10);
            // Rethrowing with throw error resets the stack trace to this line. The Fire method's
            // catch only uses the exception and its Message.
            if (error != null)
               throw error;
         }
      }
      #region Properties

      /// <summary>
      /// Reads and writes the session's own synchronization object, so callers locking on SyncRoot
      /// share the object the session uses. The attributes hide it from the property grid and from
      /// designer code. Unlike the other properties, it passes exceptions through untranslated.
      /// </summary>
      [System.ComponentModel.DesignerSerializationVisibility(System.ComponentModel.DesignerSerializationVisibility.Hidden), System.ComponentModel.Browsable(false), System.ComponentModel.Description("Gets or sets an object that can be used to synchronize access to this component.")]
      public object SyncRoot {
         get {
            return ((nsoftware.async.RaldaRix.SftpClient.SessionBase) obj).GetSyncObject();
         }
         set {
            obj.SetSyncObject(value);
         }
      }

     /// <summary>
     ///   The SSH channel type used by the component.
     /// </summary>
      [System.ComponentModel.DesignerSerializationVisibility(System.ComponentModel.DesignerSerializationVisibility.Visible), System.ComponentModel.Browsable(true), System.ComponentModel.DefaultValue(SSHPlexChannelTypes.cstSShell), System.ComponentModel.Category("SSHPlex"), System.ComponentModel.Description("Specifies the Channel Type to be used by the component.")]
      public SSHPlexChannelTypes ChannelType {
         get {
            try {
               // Casting the session's int to the enum never fails. A value with no named member
               // comes back as a bare number.
               return (SSHPlexChannelTypes)obj.GetChannelType();
            }
            catch(nsoftware.async.RaldaRix.SftpClient.SshException e) {
               // Every property here rethrows session errors as RaldaRixException tagged with
               // the component name. Callers only ever see that one exception type.
               throw new RaldaRixException(e, "SSHPlex");
            }
         }
      
         set {
            try {
               // The enum's numeric value is what the session stores. Any int can be cast to the
               // enum, so range checking, if any, happens in SetChannelCount's neighbour
               // SetChannelType rather than here.
               obj.SetChannelType((int)value);
            }
            catch(nsoftware.async.RaldaRix.SftpClient.SshException e) {
               throw new RaldaRixException(e, "SSHPlex");
            }
         }
      }
     /// <summary>
     ///   Whether the component is connected.
     /// </summary>
      [System.ComponentModel.DesignerSerializationVisibility(System.ComponentModel.DesignerSerializationVisibility.Hidden), System.ComponentModel.Browsable(false), System.ComponentModel.DefaultValue(false), System.ComponentModel.ReadOnly(true), System.ComponentModel.Category("SSHPlex"), System.ComponentModel.Description("Whether the component is connected.")]
      public bool Connected {
         get {
            try {
               // Read-only. Connection state changes only through the session, and the designer
               // shows the property as read-only.
               return obj.IsConnected();
            }
            catch(nsoftware.async.RaldaRix.SftpClient.SshException e) {
               throw new RaldaRixException(e, "SSHPlex");
            }
         }
      }
      [System.ComponentModel.DesignerSerializationVisibility(System.ComponentModel.DesignerSerializationVisibility.Visible), System.ComponentModel.Browsable(false), System.ComponentModel.Category("SSHPlex"), System.ComponentModel.Description("Collection of entries resulting in the last directory listing.")]
      public DirEntryList DirList {
         get {
            try {
               // Each read builds a new DirEntryList around the session's current listing. Holding
               // onto one instance does not track later listings.
               return new DirEntryList(obj.GetDirList(), true);
            }
            catch(nsoftware.async.RaldaRix.SftpClient.SshException e) {
               throw new RaldaRixException(e, "SSHPlex");
            }
         }
      }

      /// <summary>
      ///   The attributes of the RemoteFile .
      /// </summary>
      [System.ComponentModel.DesignerSerializationVisibility(System.ComponentModel.DesignerSerializationVisibility.Hidden), System.ComponentModel.Browsable(false), System.ComponentModel.Category("SSHPlex"), System.ComponentModel.Description("The attributes of the RemoteFile .")]
      public SFTPFileAttributes FileAttributes {
         get {
            try {
               nsoftware.async.RaldaRix.SftpClient.ArchiveEntry ret = obj.GetFileAttributes();
               // A null from the session maps to null. Otherwise a new SFTPFileAttributes wrapper
               // is built on every read.
               return ret == null ? null : new SFTPFileAttributes(ret);
            }
            catch(nsoftware.async.RaldaRix.SftpClient.SshException e) {
               throw new RaldaRixException(e, "SSHPlex");
            }
         }
         set {
            try {
               // Unwrap hands the session the inner object. Null is passed through as null rather
               // than replaced with an empty value.
               obj.SetFileAttributes(value != null ? value.Unwrap() : null);
            }
            catch(nsoftware.async.RaldaRix.SftpClient.SshException e) {
               throw new RaldaRixException(e, "SSHPlex");
            }
         }
      }
      /// <summary>
      /// Designer serialization looks for ShouldSerializeFileAttributes by name and writes the
      /// property only when this returns true. It reads the getter, so a session error here
      /// surfaces as RaldaRixException.
      /// </summary>
      [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
      private bool ShouldSerializeFileAttributes() { return FileAttributes != null; }
      /// <summary>
      ///   The file permissions for the RemoteFile .
      /// </summary>
      [System.ComponentModel.DesignerSerializationVisibility(System.ComponentModel.DesignerSerializationVisibility.Visible), System.ComponentModel.Browsable(true), System.ComponentModel.DefaultValue("0600"), System.ComponentModel.Category("SSHPlex"), System.ComponentModel.Description("The file permissions for the RemoteFile .")]
      public string FilePermissions {
         get {
            try {
               // DefaultValue("0600") only tells the designer which value need not be written to
               // code. The value itself comes from the session.
               return obj.GetFilePermissions();
            }
            catch(nsoftware.async.RaldaRix.SftpClient.SshException e) {
               throw new RaldaRixException(e, "SSHPlex");
            }
         }
      
         set {
            try {
               obj.SetFilePermissions(value);
            }
            catch(nsoftware.async.RaldaRix.SftpClient.SshException e) {
               throw new RaldaRixException(e, "SSHPlex");
            }
         }
      }
      /// <summary>
      ///   A set of properties related to firewall access.
      /// </summary>
      [System.ComponentModel.DesignerSerializationVisibility(System.ComponentModel.DesignerSerializationVisibility.Content), System.ComponentModel.Browsable(true), System.ComponentModel.Category("SSHPlex"), System.ComponentModel.Description("A set of properties related to firewall access.")]
      public Firewall Firewall {
         get {
            try {
               // Content serialization makes the designer write the Firewall object's own
               // sub-properties rather than assigning a new instance. A null from the session
               // yields null.
               nsoftware.async.RaldaRix.SftpClient.FirewallSettings ret = obj.GetOptions();
               return ret == null ? null : new Firewall(ret);
            }
            catch(nsoftware.async.RaldaRix.SftpClient.SshException e) {
               throw new RaldaRixException(e, "SSHPlex");
            }
         }
         set {
            try {
               obj.SetOptions(value != null ? value.Unwrap() : null);
            }
            catch(nsoftware.async.RaldaRix.SftpClient.SshException e) {
               throw new RaldaRixException(e, "SSHPlex");
            }
         }
      }
      /// <summary>
      /// Like ShouldSerializeFileAttributes, this keeps a null Firewall out of designer code.
      /// </summary>
      [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
      private bool ShouldSerializeFirewall() { return this.Firewall != null; }
      /// <summary>
      ///   The path to a local file for upload/download.
      /// </summary>
      [System.ComponentModel.DesignerSerializationVisibility(System.ComponentModel.DesignerSerializationVisibility.Visible), System.ComponentModel.Browsable(true), System.ComponentModel.DefaultValue(""), System.ComponentModel.Category("SSHPlex"), System.ComponentModel.Description("The path to a local file for upload/download.")]
      public string LocalFile {
         get {
            try {
               return obj.GetLocalFile();
            }
            catch(nsoftware.async.RaldaRix.SftpClient.SshException e) {
               throw new RaldaRixException(e, "SSHPlex");
            }
         }
      
         set {
            try {
               obj.SetLocalFile(value);
            }
            catch(nsoftware.async.RaldaRix.SftpClient.SshException e) {
               throw new RaldaRixException(e, "SSHPlex");
            }
         }
      }
      /// <summary>
      ///   The name of the local host or user-assigned IP interface through which connections are initiated or accepted.
      /// </summary>
      [System.ComponentModel.DesignerSerializationVisibility(System.ComponentModel.DesignerSerializationVisibility.Hidden), System.ComponentModel.Browsable(true), System.ComponentModel.DefaultValue(""), System.ComponentModel.Category("SSHPlex"), System.ComponentModel.Description("The name of the local host or user-assigned IP interface through which connections are initiated or accepted.")]
      public string LocalHost {
         get {
            try {
               // Hidden serialization means a value picked in the property grid is not written to
               // designer code, so it must be set again at runtime.
               return obj.GetLocalHost();
            }
            catch(nsoftware.async.RaldaRix.SftpClient.SshException e) {
               throw new RaldaRixException(e, "SSHPlex");
            }
         }
      
         set {
            try {
               obj.SetLocalHost(value);
            }
            catch(nsoftware.async.RaldaRix.SftpClient.SshException e) {
               throw new RaldaRixException(e, "SSHPlex");
            }
         }
      }
      /// <summary>
      ///   The TCP port in the local host where the component binds.
      /// </summary>
      [System.ComponentModel.DesignerSerializationVisibility(System.ComponentModel.DesignerSerializationVisibility.Visible), System.ComponentModel.Browsable(true), System.ComponentModel.DefaultValue(0), System.ComponentModel.Category("SSHPlex"), System.ComponentModel.Description("The TCP port in the local host where the component binds.")]
      public int LocalPort {
         get {
            try {
               // The attribute declares 0 as the designer default. The number actually used is
               // whatever the session returns.
               return obj.GetLocalPort();
            }
            catch(nsoftware.async.RaldaRix.SftpClient.SshException e) {
               throw new RaldaRixException(e, "SSHPlex");
            }
         }
      
         set {
            try {
               obj.SetLocalPort(value);
            }
            catch(nsoftware.async.RaldaRix.SftpClient.SshException e) {
               throw new RaldaRixException(e, "SSHPlex");
            }
         }
      }

      /// <summary>
      ///   This collection contains all running operations.
      /// </summary>
      [System.ComponentModel.Browsable(false), System.ComponentModel.Category("SSHPlex"), System.ComponentModel.Description("This collection contains all running operations."), System.ComponentModel.DesignerSerializationVisibility(System.ComponentModel.DesignerSerializationVisibility.Visible)]
      public SSHPlexOperationMap Operations {
         get {
            try {
               // Each read wraps a fresh SSHPlexOperationMap around obj.GetOperations(), so two
               // reads give two distinct map objects.
               return new SSHPlexOperationMap(obj.GetOperations());
            }
            catch(nsoftware.async.RaldaRix.SftpClient.SshException e) {
               throw new RaldaRixException(e, "SSHPlex");
            }
         }
      }
      /// <summary>
      ///   If true, the component will overwrite files during transfer.
      /// </summary>
      [System.ComponentModel.DesignerSerializationVisibility(System.ComponentModel.DesignerSerializationVisibility.Visible), System.ComponentModel.Browsable(true), System.ComponentModel.DefaultValue(false), System.ComponentModel.Category("SSHPlex"), System.ComponentModel.Description("Whether or not the component should overwrite files during transfer.")]
      public bool Overwrite {
         get {
            try {
               // Forwards to the session flag that decides whether existing files may be replaced
               // during transfer.
               return obj.GetOverwrite();
            }
            catch(nsoftware.async.RaldaRix.SftpClient.SshException e) {
               throw new RaldaRixException(e, "SSHPlex");
            }
         }
      
         set {
            try {
               obj.SetOverwrite(value);
            }
            catch(nsoftware.async.RaldaRix.SftpClient.SshException e) {
               throw new RaldaRixException(e, "SSHPlex");
            }
         }
      }
      /// <summary>
      ///   The name of the file on the server for download and upload.
      /// </summary>
      [System.ComponentModel.DesignerSerializationVisibility(System.ComponentModel.DesignerSerializationVisibility.Visible), System.ComponentModel.Browsable(true), System.ComponentModel.DefaultValue(""), System.ComponentModel.Category("SSHPlex"), System.ComponentModel.Description("The name of the remote file for uploading, downloading, etc.")]
      public string RemoteFile {
         get {
            try {
               // RemoteFile is shared with the transfer events, which report the file and path of
               // the operation they belong to.
               return obj.GetRemoteFile();
            }
            catch(nsoftware.async.RaldaRix.SftpClient.SshException e) {
               throw new RaldaRixException(e, "SSHPlex");
            }
         }
      
         set {
            try {
               obj.SetRemoteFile(value);
            }
            catch(nsoftware.async.RaldaRix.SftpClient.SshException e) {
               throw new RaldaRixException(e, "SSHPlex");
            }
         }
      }
      /// <summary>
      ///   Instructs the component to accept the server host key that matches the supplied key.
      /// </summary>
      [System.ComponentModel.Editor(typeof(CertificateUITypeEditor), typeof(System.Drawing.Design.UITypeEditor)), System.ComponentModel.DesignerSerializationVisibility(System.ComponentModel.DesignerSerializationVisibility.Content), System.ComponentModel.Browsable(true), System.ComponentModel.Category("SSHPlex"), System.ComponentModel.Description("Instructs the component to accept the server host key that matches the supplied key.")]
      public Certificate SSHAcceptServerHostKey {
         get {
            try {
               nsoftware.async.RaldaRix.SftpClient.CertificateContext ret = obj.GetAcceptServerHostKey();
               // Certificate wraps the session's key context. The CertificateUITypeEditor
               // attribute supplies the designer's picker, and Content serialization writes the
               // certificate's sub-properties.
               return ret == null ? null : new Certificate(ret);
            }
            catch(nsoftware.async.RaldaRix.SftpClient.SshException e) {
               throw new RaldaRixException(e, "SSHPlex");
            }
         }
         set {
            try {
               obj.SetAcceptServerHostKey(value != null ? value.Unwrap() : null);
            }
            catch(nsoftware.async.RaldaRix.SftpClient.SshException e) {
               throw new RaldaRixException(e, "SSHPlex");
            }
         }
      }
      /// <summary>
      /// Keeps a null accepted host key out of designer code, following the same ShouldSerialize
      /// pattern as FileAttributes.
      /// </summary>
      [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
      private bool ShouldSerializeSSHAcceptServerHostKey() { return SSHAcceptServerHostKey != null; }
      /// <summary>
      ///   The authentication method to be used with the component when calling SSHLogon .
      /// </summary>
      [System.ComponentModel.DesignerSerializationVisibility(System.ComponentModel.DesignerSerializationVisibility.Visible), System.ComponentModel.Browsable(true), System.ComponentModel.DefaultValue(SSHPlexSSHAuthModes.amPassword), System.ComponentModel.Category("SSHPlex"), System.ComponentModel.Description("The authentication method to be used with the component when calling SSHLogon .")]
      public SSHPlexSSHAuthModes SSHAuthMode {
         get {
            try {
               // As with ChannelType, the int becomes an enum without a range check. amPassword is
               // only the designer default.
               return (SSHPlexSSHAuthModes)obj.GetAuthMode();
            }
            catch(nsoftware.async.RaldaRix.SftpClient.SshException e) {
               throw new RaldaRixException(e, "SSHPlex");
            }
         }
      
         set {
            try {
               obj.SetAuthMode((int)value);
            }
            catch(nsoftware.async.RaldaRix.SftpClient.SshException e) {
               throw new RaldaRixException(e, "SSHPlex");
            }
         }
      }
      /// <summary>
      ///   A certificate to be used for authenticating the SSHUser .
      /// </summary>
      [System.ComponentModel.Editor(typeof(CertificateUITypeEditor), typeof(System.Drawing.Design.UITypeEditor)), System.ComponentModel.DesignerSerializationVisibility(System.ComponentModel.DesignerSerializationVisibility.Content), System.ComponentModel.Browsable(true), System.ComponentModel.Category("SSHPlex"), System.ComponentModel.Description("A certificate to be used for authenticating the SSHUser .")]
      public Certificate SSHCert {
         get {
            try {
               nsoftware.async.RaldaRix.SftpClient.CertificateContext ret = obj.GetHostKeyPair();
               return ret == null ? null : new Certificate(ret);
            }
            catch(nsoftware.async.RaldaRix.SftpClient.SshException e) {
               throw new RaldaRixException(e, "SSHPlex");
            }
         }
         set {
            try {
               obj.SetHostKeyPair(value != null ? value.Unwrap() : null);
            }
            catch(nsoftware.async.RaldaRix.SftpClient.SshException e) {
               throw new RaldaRixException(e, "SSHPlex");
            }
         }
      }
      /// <summary>
      /// A null SSHCert is left out of designer code.
      /// </summary>
      [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
      private bool ShouldSerializeSSHCert() { return SSHCert != null; }
      /// <summary>
      ///   The comma-separated list containing all allowable compression algorithms.
      /// </summary>
      [System.ComponentModel.DesignerSerializationVisibility(System.ComponentModel.DesignerSerializationVisibility.Visible), System.ComponentModel.Browsable(true), System.ComponentModel.DefaultValue("none,zlib"), System.ComponentModel.Category("SSHPlex"), System.ComponentModel.Description("The comma-separated list containing all allowable compression algorithms.")]
      public string SSHCompressionAlgorithms {
         get {
            try {
               return obj.GetHostKeyAlgorithmNames();
            }
            catch(nsoftware.async.RaldaRix.SftpClient.SshException e) {
               throw new RaldaRixException(e, "SSHPlex");
            }
         }
      
         set {
            try {
               obj.SetHostKeyAlgorithmList(value);
            }
            catch(nsoftware.async.RaldaRix.SftpClient.SshException e) {
               throw new RaldaRixException(e, "SSHPlex");
            }
         }
      }
      /// <summary>
      ///   The comma-separated list containing all allowable encryption algorithms.
      /// </summary>
      [System.ComponentModel.DesignerSerializationVisibility(System.ComponentModel.DesignerSerializationVisibility.Visible), System.ComponentModel.Browsable(true), System.ComponentModel.DefaultValue("aes256-ctr,aes192-ctr,aes128-ctr,3des-ctr,arcfour256,arcfour128,arcfour,aes256-gcm@openssh.com,aes128-gcm@openssh.com,chacha20-poly1305@openssh.com"), System.ComponentModel.Category("SSHPlex"), System.ComponentModel.Description("The comma-separated list containing all allowable encryption algorithms.")]
      public string SSHEncryptionAlgorithms {
         get {
            try {
               // Only SshException is translated in these accessors. An InvalidCastException from
               // the cast to SshSession would pass through unchanged.
               return ((nsoftware.async.RaldaRix.SftpClient.SshSession) obj).GetMacAlgorithmNames();
            }
            catch(nsoftware.async.RaldaRix.SftpClient.SshException e) {
               throw new RaldaRixException(e, "SSHPlex");
            }
         }
      
         set {
            try {
               obj.SetMacAlgorithmList(value);
            }
            catch(nsoftware.async.RaldaRix.SftpClient.SshException e) {
               throw new RaldaRixException(e, "SSHPlex");
            }
         }
      }
      /// <summary>
      ///   The address of the Secure Shell (SSH) host.
      /// </summary>
      [System.ComponentModel.DesignerSerializationVisibility(System.ComponentModel.DesignerSerializationVisibility.Visible), System.ComponentModel.Browsable(true), System.ComponentModel.DefaultValue(""), System.ComponentModel.Category("SSHPlex"), System.ComponentModel.Description("The address of the Secure Shell (SSH) host.")]
      public string SSHHost {
         get {
            try {
               return ((nsoftware.async.RaldaRix.SftpClient.SshSession) obj).GetHostName();
            }
            catch(nsoftware.async.RaldaRix.SftpClient.SshException e) {
               throw new RaldaRixException(e, "SSHPlex");
            }
         }
      
         set {
            try {
               // The setter calls obj directly without the SshSession cast used by the getter.
               obj.SetHostName(value);
            }
            catch(nsoftware.async.RaldaRix.SftpClient.SshException e) {
               throw new RaldaRixException(e, "SSHPlex");
            }
         }
      }
      /// <summary>
      ///   The password for Secure Shell (SSH) password-based authentication.
      /// </summary>
      [System.ComponentModel.DesignerSerializationVisibility(System.ComponentModel.DesignerSerializationVisibility.Visible), System.ComponentModel.Browsable(true), System.ComponentModel.DefaultValue(""), System.ComponentModel.Category("SSHPlex"), System.ComponentModel.Description("The password for Secure Shell (SSH) password-based authentication.")]
      public string SSHPassword {
         get {
            try {
               // Returns the stored password as the session holds it. It is exposed like any other
               // string property, including to designer serialization.
               return obj.GetPassword();
            }
            catch(nsoftware.async.RaldaRix.SftpClient.SshException e) {
               throw new RaldaRixException(e, "SSHPlex");
            }
         }
      
         set {
            try {
               obj.SetPassword(value);
            }
            catch(nsoftware.async.RaldaRix.SftpClient.SshException e) {
               throw new RaldaRixException(e, "SSHPlex");
            }
         }
      }
      /// <summary>
      ///   The port on the Secure Shell (SSH) server where the SSH service is running; by default, 22.
      /// </summary>
      [System.ComponentModel.DesignerSerializationVisibility(System.ComponentModel.DesignerSerializationVisibility.Visible), System.ComponentModel.Browsable(true), System.ComponentModel.DefaultValue(22), System.ComponentModel.Category("SSHPlex"), System.ComponentModel.Description("The port on the Secure Shell (SSH) server where the SSH service is running; by default, 22.")]
      public int SSHPort {
         get {
            try {
               // The getter casts to SshSession like SSHHost. The value 22 in DefaultValue affects
               // only designer serialization.
               return ((nsoftware.async.RaldaRix.SftpClient.SshSession) obj).GetLocalPort2();
            }
            catch(nsoftware.async.RaldaRix.SftpClient.SshException e) {
               throw new RaldaRixException(e, "SSHPlex");
            }
         }
      
         set {
            try {
               obj.SetChannelCount(value);
            }
            catch(nsoftware.async.RaldaRix.SftpClient.SshException e) {
               throw new RaldaRixException(e, "SSHPlex");
            }
         }
      }
      #endregion
   }
}
