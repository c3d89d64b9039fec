/*
 * Copies files to and from a remote host by running the scp command on an SSH exec channel and
 * speaking its line protocol. That protocol uses one-byte zero acknowledgements, "C", "D", "E" and
 * "T" header lines, and error lines that start with byte 1 or 2. PerformAction runs one request at
 * a time through the state field (1 connect, 3 download, 4 upload) and refuses a new one while
 * state is non-zero. Download and Upload open their channel with StartScpCommand and close it in
 * FinishCommand. Incoming channel data arrives in OnChannelOpened: during a download it is written
 * to writeStream up to fileSize, otherwise it is queued in incoming for ReadResponse and
 * CheckServerErrors to parse.
 */
namespace SftpClient {
using System;
internal sealed class ScpClient : SshClient {
  // ***************************************************************
  // Members
  // ***************************************************************

  private int state = 0;
  /// <summary>
  /// The exec channel of the current scp command; StartScpCommand replaces it and CloseScpChannel
  /// sets it to null.
  /// </summary>
  private SshChannel3 channel = null;

  /// <summary>
  /// When set, downloaded content goes here instead of to local files, and SyncFileTime does not
  /// set file times.
  /// </summary>
  private TransferStream downloadStream = null;
  /// <summary>
  /// The target of the file being downloaded: either downloadStream or a local file opened by the
  /// download loop.
  /// </summary>
  private TransferStream writeStream = null;
  /// <summary>
  /// When set, Upload sends this stream in place of LocalFile.
  /// </summary>
  private TransferStream uploadStream = null;

  /// <summary>
  /// Stays null when neither the host nor a later event target implements ITransferEvents2; every
  /// Notify method then does nothing.
  /// </summary>
  private ITransferEvents2 events = null;

  // Instance data
  private string remotePath = "";
  private string remoteFile = "";
  private string localFile = "";
  /// <summary>
  /// Set by WaitForCompletion and cleared when an action starts; while it is set, CheckInterrupted
  /// throws 301.
  /// </summary>
  private bool interrupted = false;
  private long fileSize = -1; // the size of the file being downloaded
  private string currentLocalFile = "";
  private string currentFileName = "";
  private string currentRemotePath = "";
  private long bytesTransferred = 0; // the number of bytes downloaded
  private string filePermissions = "0600";
  private string directoryPermissions = "0700";
  private bool overwrite = false;
  private bool expectingData = false; // to indicate whether more data is expected from the remote server
  private BufferUtil incoming = new BufferUtil(); // the incoming data buffer
  private bool recursiveMode = false;
  /// <summary>
  /// Cleared by channel EOF or close; ReadResponse and the download loop keep going only while it
  /// is true.
  /// </summary>
  private bool receiving = false; // to indicate whether the remote server is still sending the file
  /// <summary>
  /// In a multi-file download, warning 1104 from the server is reported and skipped instead of
  /// thrown while this is true.
  /// </summary>
  private bool ignoreWarning = true;
  /// <summary>
  /// WaitServerResponse waits serverResponseWindow / 20 cycles: the default 20 gives one wait, 59
  /// gives two, and anything below 20 gives none.
  /// </summary>
  private int serverResponseWindow = 20;
  private int lastModifiedTime = 0; // LastModifiedTime of sending files
  private int lastAccessedTime = 0; // LastAccessedTime of sending files
  /// <summary>
  /// Adds the "p" option and the "T" time line to uploads, and applies received times to downloaded
  /// files.
  /// </summary>
  private bool preserveFileTime = true;


  public ScpClient(object host, object context) : base (host, context)  /* throws EngineException */ {
    if (host is ITransferEvents2) {
      events = (ITransferEvents2)host;
    }
    this.ResetState();
  }

  /// <summary>
  /// Also closes and drops any download, write or upload stream still attached, including ones
  /// given through SetDownloadStream or SetUploadStream. It then reapplies synchronized events, the
  /// master thread and UTF-8 on every reset.
  /// </summary>
  private void ResetState() {

    this.state = 0;
    channel = null;

    remotePath = "";
    remoteFile = "";
    localFile = "";
    interrupted = false;
    fileSize = -1;
    currentLocalFile = "";
    currentFileName = "";
    currentRemotePath = "";
    bytesTransferred = 0;
    filePermissions = "0600";
    this.directoryPermissions = "0700";
    overwrite = false;
    expectingData = false;
    incoming = new BufferUtil();
    this.recursiveMode = false;
    receiving = false;
    ignoreWarning = true;
    serverResponseWindow = 20;
    lastModifiedTime = 0;
    lastAccessedTime = 0;
    preserveFileTime = true;

    if (downloadStream != null) {
      try {
        downloadStream.Hn();
      }
      catch (System.IO.IOException) {
        // ignore
      }
      downloadStream = null;
    }
    if (writeStream != null) {
      try {
        writeStream.Hn();
      }
      catch (System.IO.IOException) {
        // ignore
      }
      writeStream = null;
    }
    if (uploadStream != null) {
      try {
        uploadStream.Hn();
      }
      catch (System.IO.IOException) {
        // ignore
      }
      uploadStream = null;
    }

    ((RecordingSession)this).SetSynchronizeEvents(true);
    SetUseMasterThread(true);
    SetCharset("UTF-8");
  }

  public /* The derived class overrides the default event sink. */
  override void SetEventTarget(object target) {
    // A target that does not implement ITransferEvents2 leaves the previous event sink in place.
    if (target is ITransferEvents2) {
      events = (ITransferEvents2)target;
    }
    base.SetEventTarget(target);
  }

  public void RequestAction(int action) /* throws EngineException */ {
    PerformAction(action);
  }

  public void SetLocalFile(string value) {
    localFile = value;
  }

  public string GetLocalFile() {
    return localFile;
  }

  public string GetRemotePath() {
    return remotePath;
  }

  public void SetRemotePath(string value) {
    remotePath = value;
  }

  public void SetRemoteFile(string value) {
    remoteFile = value;
  }

  public string GetRemoteFile() {
    return remoteFile;
  }

  public bool IsOverwriteEnabled() {
    return overwrite;
  }

  public void SetOverwriteEnabled(bool value) {
    overwrite = value;
  }

  public string GetFilePermissions() {
    return filePermissions;
  }

  public void SetFilePermissions(string value) {
    // A download overwrites this with each received file's mode, so after a download the getter
    // returns the last mode the server sent.
    filePermissions = value != null ? value : "";
  }

  /// <summary>
  /// Runs the base reset before this class's own state is cleared.
  /// </summary>
  public override void ResetOnReset() {
    base.ResetOnReset();
    this.ResetState();
  }

  /// <summary>
  /// PerformAction codes: 0 cancels, 1 connects, 3 downloads and 4 uploads.
  /// </summary>
  public void PerformDownload() /* throws EngineException */ {
    PerformAction(3);
  }

  public void PerformUpload() /* throws EngineException */ {
    PerformAction(4);
  }

  public override void Cancel() /* throws EngineException */ {
    PerformAction(0);
  }

  protected internal override void StartSession() /* throws EngineException */ {
    PerformAction(1);
  }

  public void SetDownloadStream(TransferStream stream) {
    downloadStream = stream;
  }

  public void SetUploadStream(TransferStream stream) {
    uploadStream = stream;
  }

  /// <summary>
  /// LastModifiedTime and LastAccessedTime are read-only here; a write fails both tests and goes to
  /// the base class. Reads are rendered in UTC as "MM/dd/yyyy HH:mm:ss".
  /// </summary>
  protected internal override string GetOrSetConfig(ChannelRequest request) /* throws EngineException */ {
    if (request.a("RecursiveMode")) {
      if (request.U()) return "" + recursiveMode;
      recursiveMode = request.D();
    } else if (request.a("DirectoryPermissions")) {
      if (request.U()) return directoryPermissions;
      directoryPermissions = request.P();
    } else if (request.a("IgnoreWarning")) {
      if (request.U()) return "" + ignoreWarning;
      ignoreWarning = request.D();
    } else if (request.a("ServerResponseWindow")) {
      if (request.U()) return "" + serverResponseWindow;
      serverResponseWindow = request.V();
    } else if (request.a("LastModifiedTime") && request.U()) {
      return FormatTime(lastModifiedTime);
    } else if (request.a("LastAccessedTime") && request.U()) {
      return FormatTime(lastAccessedTime);
    } else if (request.a("PreserveFileTime")) {
      if (request.U()) return "" + preserveFileTime;
      preserveFileTime = request.D();
    } else {
      return base.GetOrSetConfig(request);
    }
    return "";
  }

  /// <summary>
  /// Only the first call after an action starts marks the interrupt; later calls return at once.
  /// When GetActiveThread() equals ThreadHelper.V() it returns without waiting. Otherwise it waits
  /// deadline cycles until the running transfer's finally has put state back.
  /// </summary>
  internal override void WaitForCompletion() /* throws EngineException */ {
    // This method handles an interrupt. We issue a blocking call
    // on the event loop until we're sure an interrupt has occurred.

    //if interrupt is called from the main thread...
    lock(izr){
      if (interrupted) return;
      interrupted = true;
      if (((RecordingSession)this).GetActiveThread() == ThreadHelper.V()) return;
      ThreadHelper.k(izr);
    }

    while(this.IsTransferring()){
      ((RecordingSession)this).WaitUntilDeadline();
    }
  }

  /// <summary>
  /// Connect (state 1) does not count, so a cancel during connect does not wait here.
  /// </summary>
  private bool IsTransferring() {  // throws EngineException
    lock(izr){
      return state == 3 || state == 4;
    }
  }

  /// <summary>
  /// Transfer loops call this between entries and chunks, so a cancel takes effect at those points.
  /// </summary>
  private void CheckInterrupted() /* throws EngineException */ {
    // Called internally by upload/download to check if it was time to
    // cancel.  If so we throw an exception.

    // Should be in a lock.

    lock(izr){
      if (interrupted) {
        throw new EngineException(301, "Interrupted.");
      }
    }
  }

  /// <summary>
  /// The division is integer division, so the window is counted in units of 20.
  /// </summary>
  private void WaitServerResponse() /* throws EngineException */ {    
    for(int i = 0; i < serverResponseWindow / 20; i++)
      ((RecordingSession)this).WaitUntilDeadline();
  }

  /// <summary>
  /// The busy check and the state change happen together under the lock. The finally block restores
  /// previousState even when the work fails, so a failed transfer does not leave later calls
  /// refused as busy. A cancel (0) never changes state.
  /// </summary>
  private void PerformAction(int action) /* throws EngineException */ {
    int previousState;
    lock(izr){
      if (action == 0) {
        WaitForCompletion();
        return;
      }
      if (state != 0) throw new EngineException(143, "Busy performing current action.");
      if (action != 1 && action != 2) {
        // Uploads and downloads connect first when IsConnected() is false, while state is still 0, so that
        // call is not refused as busy.
        if (!IsConnected()) RequestAction(1);
      }
      previousState = state;
      state = action;
      interrupted = false;
    }

    BeginBlockingCall();
    try {
      switch (action) {
        case 1: {
          // Any scp channel left from an earlier command is closed before the session is started
          // again.
          CloseScpChannel();
          base.StartSession();
          BeginBlockingCall();
          break;
        }

        case 3: {
          Download();
          break;
        }

        case 4: {
          Upload();
          break;
        }

      }
    }
    catch (EngineException ex) {
      I(ex);
    }
    finally {
      PopThread();
      lock(izr){
        state = previousState;
        ((ICharsetProvider)this).CheckPendingErrorsAndEvents();
      }
    }
  }

  /// <summary>
  /// For an upload of "dir/my file" with times preserved, the command is "scp -tp "dir/my file"".
  /// Setting receiving makes ReadResponse wait for the server's replies.
  /// </summary>
  private void StartScpCommand(string arguments) /* throws EngineException */ {  
    CloseScpChannel();
    
    channel = OpenChannel2("session");
    string command = "scp " + arguments;
    LogInfo("SCP command: " + command);
    StartChannelService(channel, "exec", command);
    receiving = true;
  }

  private void FinishCommand() /* throws EngineException */ {
    CloseScpChannel();
  }

  /// <summary>
  /// Subdirectories are sent only in recursive mode, wrapped in "D" and "E" lines, and files
  /// matching the pattern go through UploadFile. A failing entry is reported with NotifyError and
  /// the loop goes on; only 1001 (server disconnected) is rethrown to stop the whole upload.
  /// </summary>
  private void UploadDirectory(string pattern, string localDir, string remoteDir) /* throws EngineException */ {
    if (localDir.Equals("")) localDir = ".";
    LocalFileInfo directory = null;

    try {
      directory = new LocalFileInfo(localDir).qP();
    }
    catch (System.IO.IOException ex) {
      string message = "Cannot open LocalFile: " + EngineException.e(ex);
      NotifyError(303, message, localDir, "", remoteDir);
      return;
    }

    string[] names = directory.xk();
    if (names == null) return;

    for (int i = 0; i < names.Length; i++) {
      string name = (string)names[i];

      CheckInterrupted();
      PollEvents(1);
      try {
        string localPath = AppendSeparator(localDir, separatorChar) + name;
        string targetPath = AppendSeparator(remoteDir, '/') + name;

        LocalFileInfo entry = new LocalFileInfo(localPath);
        if (entry.qS()) {
          if (recursiveMode) {
            // The mode is read back from element 0 after NotifyStartTransfer, so a value changed
            // in that array during the event is what goes into the header.
            string[] permissions = {directoryPermissions};
            NotifyStartTransfer(0, localPath, "", targetPath, permissions);
            // For directoryPermissions "0700" and the name "docs" the line is "D0700 0 docs\n".
            string header = "D" + permissions[0] + " 0 " + name + "\n";
            WriteChannelDataBlocking(channel, StringHelper.Ay(header));
            UploadDirectory(pattern, localPath, targetPath);
            //send E(ndDirectory).
            header = "E\n";
            WriteChannelDataBlocking(channel, StringHelper.Ay(header));
            NotifyTransferEnd(0, localPath, "", targetPath);
          }
        } else if(WildcardMatcher.MatchIgnoreCase(name, pattern, '/' != separatorChar)){
          UploadFile(localPath, targetPath);
        }
      }
      catch (EngineException ex) {
        if (ex.S() == 1001) {
          throw ex;
        }
        NotifyError(ex.S(), ex.J(), AppendSeparator(localDir, separatorChar) + name, name, remoteDir);
      }
    }
  }

  /// <summary>
  /// Throws 305 when file.P() is false. It reads the file's times into the time fields before
  /// sending and closes the reader even when sending fails.
  /// </summary>
  private void UploadFile(string localPath, string targetPath) /* throws EngineException */ {
    LocalFileInfo file = new LocalFileInfo(localPath);

    if (!file.P()) {
      throw new EngineException(305, "Could not open file \"" + localPath + "\".");
    }

    TransferStream stream = null;
    try {
      stream = new LocalFileReader(localPath);
    }
    catch (System.IO.IOException ex) {
      string message = "Cannot open LocalFile: " + EngineException.e(ex);
      throw new EngineException(303, message);
    }

    try {
      SyncFileTime(localPath, true);
      UploadStream(stream, localPath, GetFileName(targetPath), GetDirectoryName(targetPath), file.S());
    }
    finally {
      try {
        stream.Hn();
      }
      catch (System.IO.IOException) {
        // ignore
      }
    }
  }

  /// <summary>
  /// Sends an optional "T" line and the "C" header, each answered by an empty response, then the
  /// content, then a zero byte. For mode "0600", length 1500 and name "a.txt" the header is "C0600
  /// 1500 a.txt\n"; with both times at 100 the time line is "T100 0 100 0\n".
  /// </summary>
  void UploadStream(TransferStream source, string localPath, string fileName, string remoteDir, long length) /* throws EngineException */ {
    string[] permissions = {filePermissions};
    NotifyStartTransfer(0, localPath, fileName, remoteDir, permissions);
 
    if (preserveFileTime) {
      string times = "T" + lastModifiedTime + " 0 " + lastAccessedTime + " 0\n";
      WriteChannelDataBlocking(channel, StringHelper.Ay(times));
      string timesResponse = ReadResponse();
      if (!IsEmpty(timesResponse)) {
        throw new EngineException(1103, "SCP protocol error. " + timesResponse + ".");
      }
    }

    //send the header: "C|permission|size|path"
    string header = "C" + permissions[0] + " " + length + " " + fileName + "\n";
    WriteChannelDataBlocking(channel, StringHelper.Ay(header));

    string headerResponse = ReadResponse();
    if (!IsEmpty(headerResponse)) {
      throw new EngineException(1103, "SCP protocol error. " + headerResponse + ".");
    }

    try {
      long sent = 0;
      WaitServerResponse();
      ((RecordingSession)this).RefreshTimers(0);
      while (sent < length) {
        if (!IsConnected()) {
          string message = "Encountered error while waiting for packet: server disconnected.";
          throw new EngineException(1001, message);
        }

        //check for errors from the server
        CheckServerErrors();

        CheckInterrupted();
        ((ICharsetProvider)this).CheckPendingErrorsAndEvents();

        byte[] buffer = new byte[1024];
        int count = source.Tx(buffer, 0, buffer.Length);
        if (count < 0) break;

        WriteChannelData(channel, buffer, 0, count);
        ((RecordingSession)this).RefreshTimers(0);
        sent += count;
        // The extra wait happens only when sent is an exact multiple of 256 KB, so with full 1 KB
        // reads it happens once every 256 chunks.
        if (sent % (1024 * 256) == 0) ((RecordingSession)this).WaitUntilDeadline();

        byte[] chunk = StringHelper.TR(buffer, 0, count);
        // For 512 of 2048 bytes this gives 25; a zero-length upload reports -1.
        int percent = (length != 0) ? (int)((double)sent / (double)length * 100) : -1;
        NotifyTransfer(0, localPath, fileName, remoteDir, sent, percent, chunk);
      }

      //send end of file.
      NotifyTransferEnd(0, localPath, fileName, remoteDir);
      WriteChannelDataBlocking(channel, zeroByte);
      // An error line in the final reply throws from ReadResponse; any other reply text is not
      // checked.
      string finalResponse = ReadResponse();
    }
    catch (System.IO.IOException ex) {
      string message = "Cannot read file: " + EngineException.e(ex);
      throw new EngineException(305, message);
    }
    catch (EngineException ex) {
      // Makes one pass to consume a pending reply before rethrowing; an error read in that pass is
      // thrown instead of ex.
      ReadResponse(true);
      throw ex;
    }
  }

  /// <summary>
  /// Needs a remote name and a source. There are three routes: UploadStream sends the given stream,
  /// a wildcard or directory LocalFile goes through UploadDirectory to the remote directory, and
  /// any other LocalFile is sent as a single file.
  /// </summary>
  private void Upload() /* throws EngineException */ {
    // Called to perform an upload.

    // Should be in a lock().

    lock(izr){
      if (IsEmpty(remoteFile) && IsEmpty(remotePath)) {
        string message = "You must set RemoteFile or RemotePath before attempting a download or upload.";
        throw new EngineException(1101, message);
      }
      if (uploadStream == null && IsEmpty(localFile)) {
        string message = "You must set LocalFile or UploadStream before attempting to upload.";
        throw new EngineException(1101, message);
      }

      string target = AppendSeparator(remotePath, '/') + remoteFile;
      bool uploadMany = false; //If true and no UploadStream is set, files and directories are uploaded.

      // With preserveFileTime and recursiveMode both true this is "-tpr ", and with both false it
      // is "-t ".
      string options = "-t" + (preserveFileTime ? "p" : "") + (recursiveMode ? "r " : " ");

      try {
        if (uploadStream != null) {
          StartScpCommand(options + QuotePath(target));
          try {
            long length = 0;
            try {
              // If the length cannot be read it stays 0, so the header announces 0 bytes and the
              // send loop does not run.
              length = uploadStream.HA();
            }
            catch (System.IO.IOException) {
              //ignore
            }

            SyncFileTime("", true);
            UploadStream(uploadStream, "", GetFileName(target), GetDirectoryName(target), length);
          }
          finally {
            if (closeStreamsAfterUse) {
              try {
                uploadStream.Hn();
              }
              catch (System.IO.IOException) {
                // ignore
              }
            }
          }
        } else {
          string sourceDir = "";
          string pattern = "*";
          if (ContainsWildcard(localFile)) {
            uploadMany = true;
            sourceDir = GetDirectoryName(localFile);
            pattern = GetFileName(localFile);
          } else {
            LocalFileInfo source = new LocalFileInfo(localFile);
            if (source.qS()) {
              uploadMany = true;
              sourceDir = localFile;
            }
          }

          if (uploadMany) {
            // In directory mode the last component of the target is dropped, so the entries land
            // in that directory under their own names.
            target = GetDirectoryName(target);
            StartScpCommand(options + QuotePath(AppendSeparator(target, '/')));
            UploadDirectory(pattern, sourceDir, target);
          } else {
            StartScpCommand(options + QuotePath(target));
            UploadFile(localFile, target);
          }
        }
      }
      finally {
        FinishCommand();
      }
    }

  }

  /// <summary>
  /// Sends one zero byte to start the server, then reads one header per pass. "T" sets the times,
  /// "D" creates a directory and pushes its name, "E" pops it, and "C" receives one file through
  /// OnChannelOpened. Each header is answered with a zero byte, and the loop ends when receiving
  /// goes false.
  /// </summary>
  private void Download() /* throws EngineException */ { 
    // Called to perform a download.

    // We should be in a lock.

    lock(izr){
      if (downloadStream == null && IsEmpty(localFile)) {
        string message = "You must set LocalFile or DownloadStream before attempting to download.";
        throw new EngineException(1101, message);
      }
      if (IsEmpty(remoteFile) && IsEmpty(remotePath)) {
        string message = "You must set RemoteFile or RemotePath before attempting a download or upload.";
        throw new EngineException(1101, message);
      }

      string source = AppendSeparator(remotePath, '/') + remoteFile;
      string options = "-f" + (preserveFileTime ? "p" : "") + (recursiveMode ? "r " : " ");
      bool multiple = recursiveMode || ContainsWildcard(source);

      StartScpCommand(options + QuotePath(source));

      // send 0-byte to remote server.
      HandleException(PendingSessionError, "", "", "", false);
      WriteChannelDataBlocking(channel, zeroByte);

      try {
        CertificateList directories = new CertificateList();

        while (IsConnected() && receiving) {
          //initialize fields.
          currentLocalFile = "";
          currentFileName = "";
          currentRemotePath = "";
          fileSize = -1;
          bytesTransferred = 0;
          expectingData = false;
          // Clearing the error each pass lets a per-file failure that was reported in multi-file
          // mode stop only that file.
          PendingSessionError = null;

          //process until it reads a start signal from the remote.
          string line = "";
          // Blank replies are skipped. A 1104 warning is reported and reading goes on only when
          // ignoreWarning is set in a multi-file download; any other error is thrown.
          while (IsEmpty(line) && receiving) {
            try {
              line = ReadResponse();
            }
            catch (EngineException ex) {
              HandleException(ex, "", "", "", ignoreWarning && multiple && ex.S() == 1104);
            }
          }

          // After EOF or close, one final pass picks up an error line still sitting in the buffer.
          if (!receiving) {
            try {
              ReadResponse(true);//Check nonzero.
            }
            catch(EngineException ex) {
              HandleException(ex, "", "", "", ignoreWarning && multiple && ex.S() == 1104);
            }
            break;
          }

          //clear the remote exception. (e.g. downloading dir without -r option)
          HandleException(PendingSessionError, "", "", "", false);

          if (line.StartsWith("T", System.StringComparison.Ordinal)) {
            //read the last modified and last accessed time.
            string times = StringHelper.hk(line, 1);
            Tokenizer2 tokens = new Tokenizer2(times, " ", false);

            // For the tokens 100 0 200 0 the first sets lastModifiedTime to 100; the 0 leaves
            // lastAccessedTime at 0, so 200 fills it; the last 0 hits the break. Tokens that fail
            // to parse are skipped.
            lastModifiedTime = 0;
            lastAccessedTime = 0;
            while (tokens.L()) {
              string token = tokens.S();
              if (token.Trim().Length == 0) continue;
              try {
                if (lastModifiedTime == 0) lastModifiedTime = int.Parse(token);
                else if (lastAccessedTime == 0) lastAccessedTime = int.Parse(token);
                else break;
              } catch (System.Exception) {  }
            }

            WriteChannelDataBlocking(channel, zeroByte);
          } else if (line.StartsWith("E", System.StringComparison.Ordinal)) {
            //the remote finished to process the directory.
            currentRemotePath = BuildPath(GetDirectoryName(source), directories, '/');
            currentLocalFile = BuildPath(localFile, directories, separatorChar);

            NotifyTransferEnd(1, currentLocalFile, "", currentRemotePath);

            directories.RemoveAt(directories.Count - 1);

            WriteChannelDataBlocking(channel, zeroByte);
          } else {
            //parse initiation string ("C|D".... or "C|D|P|T".....)(C|success, D|directory, P|permission, T|transfer mode)
            string rest = line.Trim();
            int space = rest.IndexOf(' ');
            string mode = StringHelper.TZ(rest, 1, space);
            rest = StringHelper.hk(rest, space + 1);
            space = rest.IndexOf(' ');
            long size = StringHelper.hT(StringHelper.TZ(rest, 0, space), 10);
            string name = StringHelper.hk(rest, space + 1);
            if (line.StartsWith("D", System.StringComparison.Ordinal)) {
              //The remote start to process a directory.
              if (!IsPlainName(name)) {
                string message = "SCP protocol error. Invalid directory name: " + name;
                HandleException(new EngineException(1103, message), "", "", "", false);
                continue;
              }
              directories.Add(name);
              currentRemotePath = BuildPath(GetDirectoryName(source), directories, '/');
              currentLocalFile = BuildPath(localFile, directories, separatorChar);

              // The server's mode replaces directoryPermissions here, just as filePermissions is
              // replaced for files below.
              directoryPermissions = mode;
              NotifyStartTransfer(1, currentLocalFile, "", currentRemotePath, new string[] {mode});

              //make a directory.
              LocalFileInfo directory = new LocalFileInfo(currentLocalFile);
              directory.qz();

              //send a reply to the remote.
              WriteChannelDataBlocking(channel, zeroByte);
            } else if (line.StartsWith("C", System.StringComparison.Ordinal)) {
              //the remote process a file.
              currentRemotePath = BuildPath(GetDirectoryName(source), directories, '/');
              currentFileName = name;
              bool toDirectory = false; //is the single download to the directory?

              // A single download writes to LocalFile as given unless qS() on it is true, in which
              // case the server's file name is appended.
              if (!multiple) {
                currentLocalFile = localFile;
                toDirectory = new LocalFileInfo(currentLocalFile).qS();
              }

              if (multiple || toDirectory) {
                if (!IsPlainName(currentFileName)) {
                  string message = "SCP protocol error. Invalid file name: " + currentFileName;
                  HandleException(new EngineException(1103, message), "", currentFileName, currentRemotePath, multiple);
                  //send E(rror) to remote server.
                  SendErrorMessage(message);
                  continue;
                }
                currentLocalFile = BuildPath(localFile, directories, separatorChar) + currentFileName;
              }

              NotifyStartTransfer(1, currentLocalFile, currentFileName, currentRemotePath, new string[] {mode});
              fileSize = size;
              filePermissions = mode;
            } else {
                string message = "SCP protocol error. " + StringHelper.hk(line, 1);
                HandleException(new EngineException(1103, message), "", "", "", false);
                continue;
            }

            CheckInterrupted();

            //open the local file for writing.
            bool ownsStream = false;
            writeStream = downloadStream;
            if (writeStream == null) {

              LocalFileInfo target = new LocalFileInfo(currentLocalFile);
              // With Overwrite off, the file is refused with 1102 and an error line is sent back
              // so the server skips the content.
              if (!overwrite && target.P()) {
                string message = "Cannot download file: LocalFile exists and Overwrite is set to false.";
                HandleException(new EngineException(1102, message), currentLocalFile, currentFileName, currentRemotePath, multiple);
                //send E(rror) to remote server.
                SendErrorMessage(message);
                continue;
              }

              try {
                writeStream = new CertFile(currentLocalFile, !overwrite);
              } 
              catch (System.IO.IOException ex) {
                string message = "Cannot create file: " + EngineException.e(ex);
                HandleException(new EngineException(306, message), "", "", "", multiple);
                //send E(rror) to remote server.
                SendErrorMessage(message);
                continue;
              }
              ownsStream = true;
            }
            try {
              // expectingData is set before the acknowledgement, so the first content packet is
              // already sent to writeStream by OnChannelOpened.
              expectingData = true;
              WriteChannelDataBlocking(channel, zeroByte);

              // Waits until OnChannelOpened has received fileSize bytes or recorded a write error
              // in PendingSessionError.
              while (expectingData && PendingSessionError == null) {
                ((RecordingSession)this).WaitUntilDeadline();

                if (!IsConnected()) {
                  string message = "Encountered error while waiting for packet: server disconnected.";
                  throw new EngineException(1001, message);
                }

                CheckInterrupted();

                // In multi-file mode an error is reported and the wait ends; in single-file mode
                // HandleException throws it.
                if (HandleException(PendingSessionError, currentLocalFile, currentFileName, currentRemotePath, multiple)) {
                    break;
                }
              }

              WriteChannelDataBlocking(channel, zeroByte);
              NotifyTransferEnd(1, currentLocalFile, currentFileName, currentRemotePath);
            }
            catch (EngineException ex) {
              // Kept in PendingSessionError so that the file time is still applied and the check
              // below decides whether to stop.
              PendingSessionError = ex;
            }
            finally {
              // finished

              expectingData = false;
              if (writeStream != null) {
                try {
                  writeStream.Hc();
                } catch (System.IO.IOException) { }

                if (ownsStream) {
                  try {
                    writeStream.Hn();
                  } catch (System.IO.IOException) { }
                }
                writeStream = null;
              }
            }

            //change the file time
            SyncFileTime(currentLocalFile, false);

            if (PendingSessionError != null) {
              // Error 201, or any error in a single-file download, ends the download here; other
              // per-file errors left in PendingSessionError are cleared when the next entry starts.
              if (PendingSessionError.S() == 201 || !multiple) {
                throw PendingSessionError;
              }
            }

          }
        }

        if (downloadStream != null && closeStreamsAfterUse) {
          try {
            downloadStream.Hn();
          } catch (System.IO.IOException) { }
        }
      }
      finally {
        FinishCommand();
      }
    }
  }

  /// <summary>
  /// Any failure while closing is swallowed, and channel is always null afterwards.
  /// </summary>
  private void CloseScpChannel() /* throws EngineException */ {
    try {
      if (channel != null) {
        CloseChannel(channel);
      }
    }
    catch (System.Exception) {
    }
    finally {
      channel = null;
    }
  }

  /// <summary>
  /// The line starts with byte 1 and ends with ICharsetProvider.LineFeed, the same framing that
  /// ReadResponse maps to error 1104.
  /// </summary>
  private void SendErrorMessage(string message) /* throws EngineException */ {
    BufferUtil buffer = new BufferUtil();
    buffer.V((byte)1); //Sender sends E(rror) with error message.
    buffer.t(message);
    buffer.Q(ICharsetProvider.LineFeed);
    WriteChannelDataBlocking(channel, buffer.f());
  }

  private string ReadResponse() /* throws EngineException */ {
    return ReadResponse(false);
  }

  /// <summary>
  /// Each pass waits one deadline cycle under the lock and then checks the first buffered byte. A
  /// zero acknowledgement ends with "". Codes 1 and 2 throw 1104 or 1103 with the rest of the line,
  /// and other bytes return the text up to the line feed. An incomplete line means another pass;
  /// once makes a single pass, and a lost connection throws 1001.
  /// </summary>
  private string ReadResponse(bool once) /* throws EngineException */ {  // parameter indicates whether to block or not
    string response = "";
    while (receiving || once) {
      lock(izr){
        ((RecordingSession)this).WaitUntilDeadline();

        if (incoming.g() > 0) {
          int lineEnd = -1;

          if (incoming.XR(0) == 0) {  // this was an empty get
            incoming.y(0, 1);
            break;
          } else if(incoming.XR(0) == 1 || incoming.XR(0) == 2) { // this was an error signal or fatal error
            lineEnd = incoming.XX(ICharsetProvider.LineFeed);

            if (lineEnd > 0) {  // we've got at least one meaningful line in the buffer

              string message = StringHelper.AI(incoming.L(1, lineEnd));
              int code = (incoming.XR(0) == 1) ? 1104 : 1103;

              incoming.y(0, lineEnd + 1);
              throw new EngineException(code, message);
            }
          } else {  // this is a valid return string
            lineEnd = incoming.XX(ICharsetProvider.LineFeed);

            if (lineEnd > 0) {  // we've got at least one meaningful line in the buffer
              response = StringHelper.AI(incoming.L(0, lineEnd));
              incoming.y(0, lineEnd + 1);
              break;
            }
          }
        }
      }

      // With once set, nothing further is awaited, and "" comes back if no complete reply was
      // buffered.
      if (once) return response;

      if (!IsConnected()) {
        string message = "Encountered error while waiting for packet: server disconnected.";
        throw new EngineException(1001, message);
      }
    }

    return response;
  }

  /// <summary>
  /// Uses the same parsing as ReadResponse but never waits, and ordinary text lines are discarded,
  /// so it can be called between upload chunks.
  /// </summary>
  private void CheckServerErrors() /* throws EngineException */ {
    if (incoming.g() > 0) {
      int lineEnd = -1;

      if (incoming.XR(0) == 0) {  // this was an empty get
        incoming.y(0, 1);
      } else if (incoming.XR(0) == 1 || incoming.XR(0) == 2) { // this was an error signal or fatal error
        lineEnd = incoming.XX(ICharsetProvider.LineFeed);

        if (lineEnd > 0) {  // we've got at least one meaningful line in the buffer

          string message = StringHelper.AI(incoming.L(1, lineEnd));
          int code = (incoming.XR(0) == 1) ? 1104 : 1103;

          incoming.y(0, lineEnd + 1);
          throw new EngineException(code, message);
        }
      } else {  // this is a valid return string
        lineEnd = incoming.XX(ICharsetProvider.LineFeed);

        if (lineEnd > 0) {  // we've got at least one meaningful line in the buffer
          incoming.y(0, lineEnd + 1);
        }
      }
    }
  }

  /// <summary>
  /// Returns false for null. With report set it sends the error to NotifyError and returns true;
  /// otherwise it throws, so per-file errors in multi-file transfers are reported while all others
  /// end the transfer.
  /// </summary>
  private bool HandleException(EngineException error, string localPath, string fileName, string remoteDir, bool report) /* throws EngineException */ {
    if (error != null) {
      if(report) {
        NotifyError(error.S(), error.J(), localPath, fileName, remoteDir);
      }
      else {
        throw error;
      }
      return true;
    }
    return false;
  }

  private string FormatTime(int seconds) {
    // The multiplication is done in long: 3,000,000 seconds times 1000 is 3,000,000,000, which is
    // past the int range.
    ZonedDateTime time = new ZonedDateTime(seconds * 1000L);
    return time.FormatUtc("MM/dd/yyyy HH:mm:ss");
  }

  // read === true --> reading the local file time, read === false --> applying it to the local file.
  private void SyncFileTime(string path, bool read) /* throws EngineException */ {
    if (read) {
      //getting
      lastModifiedTime = lastAccessedTime = 0;
      if (preserveFileTime) {
        if (new LocalFileInfo(path).P()) {
          LocalFileInfo file = new LocalFileInfo(path);
          lastModifiedTime = (int)(file.r() / 1000);
          lastAccessedTime = lastModifiedTime;
        } else {
          lastModifiedTime = (int)(new ZonedDateTime().ToUnixMilliseconds() / 1000);
          lastAccessedTime = lastModifiedTime;
        }
      }
    } else {
      //Setting
      try {
        // Times are applied only to local files, never to a caller's downloadStream, and a failure
        // is reported as 1105 instead of thrown.
        if (preserveFileTime && downloadStream == null) { //downloading to file
          long time = (long)lastModifiedTime * 1000;
          new LocalFileInfo(path).L(time);
        }
      }
      catch (System.Exception) {
        OnError(1105, "Failed to set the file time.(file:" + path + ")");
      }
    }
  }

  /// <summary>
  /// For fileSize 1500 with 1024 bytes already received and a 1024-byte packet, count is 476. The
  /// total then reaches 1500, the percent is 100 and expectingData goes false.
  /// </summary>
  protected internal override void OnChannelOpened(SshChannel3 ch, ByteReader packet) /* throws EngineException */ { 
    byte[] data = packet.AA();

    if (state == 3 && expectingData) { // during download
      try { 
        int count = (int)System.Math.Min(fileSize - bytesTransferred, data.Length);
        bytesTransferred = bytesTransferred + count;
        if (writeStream != null) {
          writeStream.Tu(data, 0, count);
        }
        data = StringHelper.TR(data, 0, count);
        int percent = (fileSize != 0) ? (int)((double)bytesTransferred / (double)fileSize * 100) : -1;
        NotifyTransfer(1, currentLocalFile, currentFileName, currentRemotePath, bytesTransferred, percent, data);
        
        if (bytesTransferred >= fileSize) {
          expectingData = false;
        }
      } catch (System.IO.IOException ex) {
        string message = "Cannot write LocalFile: " + EngineException.e(ex);
        // The write error is left in PendingSessionError for the download loop, which checks it while it waits,
        // because throwing here would not reach that loop.
        PendingSessionError = new EngineException(304, message);
        expectingData = false;
      }
    } else {
      // Data outside a file's content is queued for ReadResponse and CheckServerErrors.
      if (data.Length != 0) incoming.Q(data);
    }
  }

  // helper functions
  private static bool IsEmpty(string value) {
    return value == null || value.Length <= 0;
  }

  // a single path component: not empty, not "." or "..", and without separators
  private static bool IsPlainName(string name) {
    if (IsEmpty(name) || name.Equals(".") || name.Equals("..")) return false;
    return name.IndexOf('/') < 0 && name.IndexOf(separatorChar) < 0;
  }

  /// <summary>
  /// The root "/tmp" with parts a and b and separator '/' gives "/tmp/a/b/"; an empty root gives
  /// "a/b/".
  /// </summary>
  private static string BuildPath(string root, CertificateList parts, char separator) {
    root = AppendSeparator(root, separator);
    for (int i = 0; i < parts.Count; i++) {
      root = root + (string)parts[i] + separator;
    }
    return root;
  }

  /// <summary>
  /// An empty path stays "" and gets no separator, and a path ending in either '/' or separatorChar
  /// is left as it is.
  /// </summary>
  private static string AppendSeparator(string path, char separator) {
    if (IsEmpty(path)) return "";
    char last = path[path.Length - 1];
    if (last == separatorChar || last == '/') return path;
    return path + separator;
  }

  /// <summary>
  /// Quotes only paths that hold a space or a backslash and are not already wrapped in quotes, so
  /// "my file" is sent quoted and "a/b" is sent as it is.
  /// </summary>
  private static string QuotePath(string path) {
    if (IsEmpty(path)) return path;
    if (path[0] == '"' && path[path.Length - 1] == '"') return path;
    if (path.IndexOf(' ') < 0 && path.IndexOf('\\') < 0) return path;
    return "\"" + path + "\"";
  }

  /// <summary>
  /// Besides '*' and '?', '&lt;' is also treated as a wildcard.
  /// </summary>
  public static bool ContainsWildcard(string path) {
    for (int i = 0; i < path.Length; i++) {
      char c = path[i];

      switch (c) {
        // wildcards
        case '*':
        case '?':
        case '<': {
          return true;
        }
      }
    }

    return false;
  }

  /// <summary>
  /// Takes whichever of '\\' and '/' appears later, so mixed separators are handled.
  /// </summary>
  private static int LastSeparatorIndex(string path) {
    int backslash = path.LastIndexOf('\\');
    int slash = path.LastIndexOf('/');

    if (backslash > slash) slash = backslash;
    return slash;
  }

  /// <summary>
  /// Separator positions are handled case by case. At index 0 the root character is kept, and with
  /// no separator the result is "". When ':' comes just before the separator and index is above 1,
  /// the separator is kept; otherwise the text before the separator is returned.
  /// </summary>
  private static string GetDirectoryName(string path) {
    int index = LastSeparatorIndex(path);
    if (index == 0) return StringHelper.TZ(path, 0, 1);
    if (index == -1) return "";
    if (index > 1 && path[index - 1] == ':') return StringHelper.TZ(path, 0, index + 1);
    return StringHelper.TZ(path, 0, index);
  }

  private static string GetFileName(string path) {
    int index = LastSeparatorIndex(path);

    if (index == -1) {
      return path;
    }
    return StringHelper.hk(path, index + 1);
  }

  /// <summary>
  /// Clearing receiving ends ReadResponse waits and the download loop.
  /// </summary>
  protected internal override void OnChannelEof(SshChannel3 ch) {
    receiving = false;
  }

  protected internal override void OnChannelClosed(SshChannel3 ch) {
    receiving = false;
  }

  
  /// <summary>
  /// These handlers and the Notify methods below forward to the event sink only when one is set.
  /// </summary>
  public override void OnConnected(int code, string description) /* throws EngineException */ {
    if (events != null) events.FireConnected(code, description);
  }

  public override void OnConnectionStatus(string connectionEvent, int code, string description, string detail) /* throws EngineException */ {
    if (events != null) events.FireConnectionStatus(connectionEvent, code, description);
  }

  public override void OnDisconnected(int code, string description) /* throws EngineException */ {
    if (events != null) events.FireDisconnected(code, description);
  }

  
  public void NotifyTransferEnd(int direction, string localPath, string fileName, string remoteDir) /* throws EngineException */ {
    if (events != null) events.FireEndTransfer(direction, localPath, fileName, remoteDir);
  }

  public override void OnError(int code, string description) /* throws EngineException */ {
    NotifyError(code, description, "", "", "");
  }

  public void NotifyError(int code, string description, string localPath, string fileName, string remoteDir) {
    if (events != null) events.FireError(code, description, localPath, fileName, remoteDir);
  }

  public void NotifyStartTransfer(int direction, string localPath, string fileName, string remoteDir, string[] permissions) /* throws EngineException */ {
    if (events != null) events.FireStartTransfer(direction, localPath, fileName, remoteDir, permissions);
  }

  public void NotifyTransfer(int direction, string localPath, string fileName, string remoteDir, long bytes, int percent, byte[] text) /* throws EngineException */ {
    if (events != null) events.FireTransfer(direction, localPath, fileName, remoteDir, bytes, percent, text);
  }

  /// <summary>
  /// The single zero byte is the SCP acknowledgement sent after each header and at the end of each
  /// file.
  /// </summary>
  private static byte[] zeroByte = new byte[1];
  private static char separatorChar = LocalFileInfo.xq();
}
}
