/*
 * Tracks per-session state for blocking calls: which thread is active, when the current wait and
 * poll interval started, and whether GUI messages may be pumped while waiting. A blocking call
 * starts with BeginBlockingCall, which resets the timers under the izr lock. It then loops through
 * WaitBriefly or WaitUntilDeadline into WaitMilliseconds, which throws a timeout once the deadline
 * has passed and otherwise waits in short slices between checks of pending errors. Settings are
 * read and written by name through GetConfigValue. When RecordToFile or RecordToString is set,
 * StartRecording opens the sinks and RecordScriptCommand writes each sent or received chunk as an
 * escaped expect or send line.
 */
#pragma warning disable 1591

using System;
using System.IO;
using System.Reflection;
using System.Threading;

using SftpClient;

namespace SftpClient
{
    internal class RecordingSession : ICharsetProvider 
    {
        protected internal bool UseDaemonThreads = true; //Whether created threads are daemon threads.
        protected internal SessionWorker CurrentWorker = null;

        //Timeout management.
        // Number of mSTimeslices to wait for a response.
        protected internal int TimeoutUnits = 0;
        // Time, in ms, at which the current wait started; 0 if no timeout is set.
        protected internal long WaitStart = 0L;
        // True if absoluteTimeout is set.
        protected internal bool AbsoluteTimeoutEnabled = false;
        // Number of ms in a mSTimeslice. 1000 unless the TimeoutInMilliseconds configuration setting has been set to 1.
        protected internal int MillisPerUnit = 1000;

        /// <summary>
        /// Poll interval length; 0 turns the poll timer off, and StartPoll then leaves PollStart at
        /// 0. SetPollInterval restarts the timer on every change.
        /// </summary>
        protected internal int PollInterval = 0;

        // Time, in ms, at which the current poll interval started; 0 if no poll interval is set.
        protected internal long PollStart = 0L;

        // The thread currently attached.
        protected internal Thread ActiveThread = null;

        /// <summary>
        /// Threads that were active before each PushThread, most recent last. It can hold null,
        /// since a push stores whatever ActiveThread was, including nothing.
        /// </summary>
        private CertificateList threadStack = new CertificateList();
        /// <summary>
        /// When true, BeginBlockingCall calls AttachCurrentThread before restarting the timers.
        /// </summary>
        protected internal bool SynchronizeEvents = false;

        // Whether the master thread is used.
        private bool useMasterThread = true;

        // Whether a GUI is available for processing events while waiting.
        private bool guiAvailable = false;

        /// <summary>
        /// Only stored here and exposed through the UseCustomAWTEventQueue setting; nothing else in
        /// this class reads it.
        /// </summary>
        private bool useCustomEventQueue = true;
        // Name of the log file.
        private string recordFileName = "";
        
        // The file to which logs are written.
        private CertFile recordFile = null;
        // Whether the recording should be written to a private string.
        protected internal BufferUtil StringRecorder = null;
        //For ThreadContext storage.
        private string threadCulture = "";
        /// <summary>
        /// This and threadCulture are plain text read and written through the ThreadCulture and
        /// ThreadUICulture settings; this class applies neither to any thread.
        /// </summary>
        private string threadUICulture = "";
        //Log level.
        private int logLevel = 1;
        /// <summary>
        /// Allows GUI message pumping when the constructing thread has a SynchronizationContext;
        /// SetGuiAvailable may still turn it off when an HTTP context exists.
        /// </summary>
        internal RecordingSession(object owner) : base(owner)
        {
            // Any exception from the first attempt falls through to the DefaultGuiAvailable
            // fallback; an EngineException from that fallback is dropped, leaving guiAvailable at
            // whatever it held.
            try {
                try {

                    SetGuiAvailable(System.Threading.SynchronizationContext.Current != null);
                    // Returning here skips the fallback, so the fallback runs only when the line
                    // above threw.
                    return;
                } catch (System.Exception) {}
                SetGuiAvailable(RecordingSession.DefaultGuiAvailable);
            } catch (EngineException) {}
        }

        protected internal void SetUseMasterThread(bool value)
        {
            useMasterThread = value;
        }

        // Gets whether the master thread is used.
        protected internal bool GetUseMasterThread()
        {
            return useMasterThread;
        }

        protected internal void SetSynchronizeEvents(bool value)
        {
            SynchronizeEvents = value;
        }

        protected internal bool GetSynchronizeEvents()
        {
            return SynchronizeEvents;
        }
        public virtual int GetLogLevel()
        {
            return logLevel;
        }

        public virtual void SetLogLevel(int value)
        {
            logLevel = value;
        }
        
        // Attaches the current thread if the master thread is used.
        internal void AttachCurrentThread()
        {
            // With useMasterThread off, nothing is pushed and ActiveThread is left as it was.
            if (useMasterThread) {
                this.PushThread(ThreadHelper.V());
            }
        }

        internal Thread GetActiveThread()
        {
            return ActiveThread;
        }

        // Makes the given thread active, remembering the previous one.
        internal void PushThread(Thread thread) 
        {
            // The casts make this a reference comparison. Pushing the thread that is already
            // active adds no entry to threadStack, so a later PopThread restores the thread that
            // was active before it.
            if (!((object)ActiveThread == (object)thread)) {
                threadStack.Add((object) ActiveThread);
                ActiveThread = thread;
            }
        }

        internal virtual void PopThread()
        {
            // Restores the most recently pushed thread; with an empty stack the session ends up
            // with no active thread rather than failing.
            if (threadStack.Count > 0) {
                ActiveThread = (Thread) threadStack[threadStack.Count - 1];
                threadStack.RemoveAt(threadStack.Count - 1);
            }
            else {
                ActiveThread = null;
            }
        }

        // Thread Context access.
        public string GetThreadCulture()
        {
            return threadCulture;
        }

        public void SetThreadCulture(string value)
        {
            threadCulture = value;
        }
        
        // Thread Context access.
        public string GetThreadUICulture()
        {
            return threadUICulture;
        }
        
        public void SetThreadUICulture(string value)
        {
            threadUICulture = value;
        }
        
        /// <summary>
        /// Reads or writes one setting by name. For each recognized name, when request.U() is true
        /// the current value is returned as text, with booleans as "True" or "False" from
        /// bool.ToString. Otherwise the new value is taken from the request and an empty string is
        /// returned. Names not listed here go to the base implementation, whose result is returned
        /// directly.
        /// </summary>
        protected internal override string GetConfigValue(ChannelRequest request)
        {
            if (request.a("AbsoluteTimeout")) {
                if (request.U()) {
                    return GetAbsoluteTimeout().ToString() ?? "";
                }
                this.SetAbsoluteTimeout(request.D());
            }
            else if (request.a("UseMasterThread")) {
                if (request.U()) {
                    return GetUseMasterThread().ToString() ?? "";
                }
                this.SetUseMasterThread(request.D());
            }
            else if (request.a("SynchronizeEvents")) {
                if (request.U()) {
                    return this.GetSynchronizeEvents().ToString() ?? "";
                }
                this.SetSynchronizeEvents(request.D());
            }
            else if (request.a("TimeoutInMilliseconds")) {
                if (request.U()) {
                    // Reports True only when each timeout unit is 1 ms.
                    return (this.MillisPerUnit == 1).ToString() ?? "";
                }
                // Switches the unit used by WaitUntilDeadline: with TimeoutUnits 30 the deadline
                // is 30,000 ms after WaitStart by default, or 30 ms once this is on. TimeoutUnits
                // itself is not changed.
                this.MillisPerUnit = request.D() ? 1 : 1000;
            }
            else if (request.a("GuiAvailable")) {
                if (request.U()) {
                    return this.IsGuiAvailable().ToString() ?? "";
                }
                this.SetGuiAvailable(request.D());
            }
            else if (request.a("RecordToFile")) {
                if (request.U()) {
                    return this.GetRecordToFile();
                }
                this.SetRecordToFile(request.I());
            }
            else if (request.a("RecordToString")) {
                // Returns the text recorded so far, or an empty string when string recording is
                // off.
                if (request.U())
                    return StringRecorder == null ? "" : StringHelper.AV(StringRecorder.f());
                // When StringHelper.hF(value, "on") is true, a new BufferUtil replaces any earlier
                // one and drops what it held; otherwise string recording is switched off by
                // clearing StringRecorder.
                if (StringHelper.hF(request.P(), "on"))
                    StringRecorder = new BufferUtil();
                else
                    StringRecorder = null;
            }
            else if (request.a("UseCustomAWTEventQueue")) {
                if (request.U()) {
                    return this.GetUseCustomEventQueue().ToString() ?? "";
                }
                SetUseCustomEventQueue(request.D());
            }
            else if (request.a("ThreadCulture")) {
                if (request.U()) {
                    return this.GetThreadCulture();
                }
                this.SetThreadCulture(request.I());
            }
            else if (request.a("ThreadUICulture")) {
                if (request.U()) {
                    return this.GetThreadUICulture();
                }
                this.SetThreadUICulture(request.I());
            }
            else if (request.a("UseDaemonThreads")) {
                if (request.U()) {
                    return UseDaemonThreads.ToString() ?? "";
                }
                UseDaemonThreads = request.D();
            }
            else if (request.a("LogLevel")) {
                if (request.U()) {
                    return this.GetLogLevel().ToString() ?? "";
                }
                this.SetLogLevel(request.V());
            }
            else {
                // get unrecognized properties from base
                return base.GetConfigValue(request);
            }
            // Writes of recognized settings end here with an empty result.
            return "";
        }
        
        // AbsoluteTimeout
        public virtual void SetAbsoluteTimeout(bool value)
        {
            AbsoluteTimeoutEnabled = value;
        }

        // Indicates if the timeout to be computed is absolute.
        public virtual bool GetAbsoluteTimeout()
        {
            return AbsoluteTimeoutEnabled;
        }

        // RecordToFile
        // Name of the log file.
        public void SetRecordToFile(string value)
        {
            this.recordFileName = value;
        }

        // Gets the name of the log file.
        public string GetRecordToFile()
        {
            return this.recordFileName;
        }

        // Timeout in mSTimeslices.
        public virtual void SetTimeoutUnits(int value)
        {
            lock (izr) {
                // The cap keeps TimeoutUnits * MillisPerUnit within int range in
                // WaitUntilDeadline: 2147483 * 1000 = 2,147,483,000, just under int.MaxValue of
                // 2,147,483,647.
                if (value > 2147483)
                    value = 2147483;
                TimeoutUnits = value;
                // ThreadHelper.k is called on izr inside the same lock WaitMilliseconds takes, and
                // only after the new value is stored.
                ThreadHelper.k(izr);
            }
        }

        public virtual int GetTimeoutUnits() {
            return TimeoutUnits;
        }

        public void SetPollInterval(int value)
        {
            // The value must be stored before StartPoll, which reads it to decide between
            // restarting the timer and clearing PollStart. The OnPollIntervalChanged hook then
            // sees the timer already restarted.
            this.PollInterval = value;
            this.StartPoll();
            this.OnPollIntervalChanged(value);
        }

        // Callback to the implementer.
        protected internal virtual void OnPollIntervalChanged(int value)
        {
        }

        public int GetPollInterval()
        {
            return this.PollInterval;
        }

        public bool GetUseCustomEventQueue()
        {
            return useCustomEventQueue;
        }
        
        public void SetUseCustomEventQueue(bool value)
        {
            useCustomEventQueue = value;
        }

        internal virtual void BeginBlockingCall()
        {
            // The lock keeps the thread attach, the timer restart and the error reset together
            // with respect to other holders of izr, such as WaitMilliseconds and InterruptWaiters.
            lock (izr) {
                if (SynchronizeEvents) {
                    this.AttachCurrentThread();
                }
                StartWait();
                // PendingSessionError is reset for each new blocking call, after the timers have
                // been restarted.
                PendingSessionError = null;
            }
        }
        
        // Restarts the timer used on a blocking method.
        internal virtual void StartWait()
        {
            StartPoll();
            // A TimeoutUnits of 0 means no deadline: WaitStart stays 0, and WaitUntilDeadline then
            // asks for 100 ms at a time instead of counting down.
            if (TimeoutUnits == 0) {
                WaitStart = 0L;
            }
            else {
                WaitStart = StreamUtil.CurrentUnixMilliseconds();
            }
        }

        // Restarts the poll interval timer.
        internal virtual void StartPoll()
        {
            // As with WaitStart, a start time of 0 marks the poll timer as off.
            if (this.PollInterval == 0L) {
                PollStart = 0L;
            }
            else {
                PollStart = StreamUtil.CurrentUnixMilliseconds();
            }
        }

        // Interrupt while blocking.
        public virtual void Interrupt()
        {
            InterruptWaiters();
        }

        // Handles Interruption.
        internal virtual void InterruptWaiters()
        {
            lock (izr) {
                // Both calls run under izr, the same lock WaitMilliseconds holds around its checks
                // of pending errors, so they never interleave with one of those checks.
                I(new EngineException(301, "Interrupted."));
                ThreadHelper.k(izr);
            }
        }
        
        // Returns the current HTTP context, if any.
        private object GetHttpContext()
        {
            // The type is looked up by an assembly-qualified name built from the runtime's major
            // and minor version, so a runtime reporting 4.0 asks for System.Web Version=4.0.0.0.
            // Type.GetType returns null when that type cannot be found, and the method then
            // returns null.
            System.Version version = System.Environment.Version;
            string typeName = "System.Web.HttpContext, System.Web, Version=" + version.Major.ToString() + "." + version.Minor.ToString() + ".0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a";
            System.Type contextType = System.Type.GetType(typeName);
            if (contextType != null) {
                // Current is a static property, so it is read with a null target and no index
                // arguments.
                PropertyInfo currentProperty = contextType.GetProperty("Current");
                if (currentProperty != null) {
                    return currentProperty.GetValue(null, null);
                }
            }
            return null;
        }

        // Lazy loading of context. Avoid premature loading of ASP.NET assemblies.
        private object GetCachedHttpContext()
        {
            try {
                // The flag is set before the lookup, so the lookup runs only once even when it
                // throws; after a failure the cached null is returned from then on. Both fields
                // are static, so the value from the first call is shared by every instance.
                if (!httpContextLoaded) {
                    httpContextLoaded = true;
                    httpContext = GetHttpContext();
                }
                return httpContext;
            }  catch {
                return null;
            }
        }
        
        public override void Dispose(bool disposing)
        {
            // Called with disposing true and IsDisposed false, this interrupts any blocked wait;
            // called with disposing false, it does nothing.
            if (disposing && !IsDisposed) {
                InterruptWaiters();
            }
        }
        
        // Sets the internal flag stating whether the GUI is available.
        public override void SetGuiAvailable(bool value)
        {
            // Taken under izr so a change never lands in the middle of WaitMilliseconds, which
            // reads guiAvailable under the same lock.
            lock (izr) {
                guiAvailable = value;
                if (value) {
                    // A request for true is turned into false while GetCachedHttpContext returns a
                    // context, so DoEvents is then not called.
                    guiAvailable = GetCachedHttpContext() == null;
                }
            }
        }
        
        // Gets whether the GUI is available.
        public override bool IsGuiAvailable() {
            return guiAvailable;
        }
        
        public virtual void RefreshTimers(int value)
        {
            StartPoll();
            // The poll timer always restarts. The wait timer restarts only for a relative timeout
            // with a wait under way, so activity pushes a relative deadline back, while an
            // absolute timeout keeps counting from when StartWait last ran.
            if (!AbsoluteTimeoutEnabled && WaitStart != 0) {
                StartWait();
            }
        }
        
        // Default wait, mS.
        public virtual void WaitBriefly()
        {
            // WaitMilliseconds caps each slice at 20 ms, so this request for 50 passes at most 20
            // to ThreadHelper.W.
            WaitMilliseconds(50);
        }

        // Wait for remaining timeout.
        public virtual void WaitUntilDeadline()
        {
            // Milliseconds left before the deadline. Example: TimeoutUnits 5, MillisPerUnit 1000
            // and 4,990 ms elapsed give 10; at 5,001 ms elapsed the result is -1, and
            // WaitMilliseconds throws the timeout. Without a timeout (WaitStart 0) it asks for 100
            // ms, so this call never raises the timeout.
            int remaining = WaitStart == 0 ? 100 : (int)(WaitStart + TimeoutUnits * this.MillisPerUnit - StreamUtil.CurrentUnixMilliseconds());
            WaitMilliseconds(remaining);
        }

        // Waits up to the given number of ms; a negative value means the timeout has passed.
        internal virtual void WaitMilliseconds(int milliseconds)
        {
            lock (izr) {
                // Timeout.
                if (milliseconds < 0) {
                    // A negative request means the deadline has already passed, so the wait is
                    // refused with code 201 before anything is checked.
                    throw new EngineException(201, "Timeout.");
                }
                // The check runs both before and after the wait, so state that changes during the
                // wait is seen in this same call.
                this.CheckPendingErrorsAndEvents();

                // Process events if the GUI is available.
                if (guiAvailable) {
                    // Application.MessageLoop is true only on a thread running a Windows Forms
                    // message loop, so DoEvents is skipped elsewhere even with guiAvailable set.
                    if (System.Windows.Forms.Application.MessageLoop) {
                        System.Windows.Forms.Application.DoEvents();
                    }
                }
                if (milliseconds > 0) {
                    // Each slice is capped at 20 ms, and 0 skips the wait so only the checks run.
                    // Example: 50 gives a 20 ms slice, 7 gives 7.
                    ThreadHelper.W(izr, milliseconds > 20 ? 20 : milliseconds);
                }
                this.CheckPendingErrorsAndEvents();
            }
        }
        
        // Open the logs.
        internal void StartRecording()
        {
            // Closing first means calling this twice does not leave the earlier file open. An
            // empty recordFileName records to no file.
            this.StopRecording();
            if (recordFileName.Length > 0) {
                try {
                    recordFile = new CertFile(recordFileName, true, System.IO.FileShare.ReadWrite);
                } catch (System.IO.IOException ) {
                    throw new EngineException(303, "Error opening file specified by RecordToFile.");
                }
            }
            if (StringRecorder != null) {
                // Only resets an existing buffer; RecordToString must already be on for string
                // recording to happen.
                StringRecorder.Q(); // also clears logstring
            }
        }
        
        // Close the logs.
        internal void StopRecording()
        {
            if (recordFile != null) {
                try {
                    try {
                        // An IOException while closing is ignored, and the finally clears the
                        // field even when another exception escapes, so later writes skip the
                        // file.
                        recordFile.Hn();
                    } catch (System.IO.IOException) { }
                } finally {
                    recordFile = null;
                }
            }
        }
        
        // Write data to all log streams.
        internal void WriteRecord(byte[] data)
        {
            // The file is written before the string buffer; if the file write fails with code 304,
            // this chunk never reaches the string buffer.
            if (recordFile != null) {
                try {
                    recordFile.Hc(data);
                } catch (System.IO.IOException ) {
                    throw new EngineException(304, "Error writing recorded data to file.");
                }
            }
            if (StringRecorder != null) {
                StringRecorder.Q(data);
            }
        }
        
        // these methods deal with the recording.
        // one chunk will be sent/received at a time.

        // For logging.
        internal void RecordScriptCommand(int direction, byte[] data, int offset, int length)
        {
            // Nothing is recorded without a sink or for an empty chunk. When the chunk is not the
            // whole array, data is replaced by the result of StringHelper.TR for that offset and
            // length before escaping.
            if ((recordFile != null || StringRecorder != null) && length > 0) {
                if (offset != 0 || !(length == data.Length))
                    data = StringHelper.TR(data, offset, length);
                // Binary mode is chosen when any CR is not followed by LF or any LF stands alone;
                // text ending in CR LF stays in text mode.
                bool binary = !HasOnlyCrLfLineEnds(data);
                // Direction 0 records an expect line and 1 a send line; any other value writes
                // nothing.
                switch (direction) {
                case 0:
                    WriteRecord(StringHelper.AP("\r\nexpect -exact \""));
                    WriteEscapedBytes(data, binary);
                    WriteRecord(StringHelper.AP("\"\r\n"));
                    break;
                case 1:
                    // Text chunks use -nonewline and keep their CR LF bytes raw inside the quotes;
                    // binary chunks use -binary and get every control byte as an octal escape.
                    WriteRecord(binary ? StringHelper.AP("\r\nsend -binary \"") : StringHelper.AP("\r\nsend -nonewline \""));
                    WriteEscapedBytes(data, binary);
                    WriteRecord(StringHelper.AP("\"\r\n"));
                    break;
                }
            }
        }

        // For logging.
        internal void WriteEscapedBytes(byte[] data, bool binary)
        {
            byte[] single = new byte[1];
            int index = 0;
            while (index < data.Length) {
                char ch = (char) data[index];
                // Bytes below 32 or above 122 take this branch. In text mode CR and LF are written
                // raw; every other such byte becomes a backslash and three octal digits.
                if (ch < 32 || ch > 122) {
                    if (!binary && (ch == '\r' || ch == '\n')) {
                        single[0] = data[index];
                        WriteRecord(single);
                    }
                    else {
                        // Print as octal code.
                        int code = data[index];
                        // Each digit takes three bits, high to low: 10 gives 0, 1, 2 and so \012;
                        // 200 gives 3, 1, 0 and so \310.
                        string escaped = "\\" + (code >> 6 & 7) + (code >> 3 & 7) + (code & 7);
                        WriteRecord(StringHelper.AP(escaped));
                    }
                }
                else {
                    // In the printable range a backslash is written before \, $, ", [ and ], then
                    // the byte itself.
                    switch (ch) {
                    case '\\':
                    case '$':
                    case '"':
                    case '{':
                    case '}':
                    case '[':
                        WriteRecord(StringHelper.AP("\\"));
                        break;
                    default:
                        if (ch == ']')
                            WriteRecord(StringHelper.AP("\\"));
                        break;
                    }
                    single[0] = data[index];
                    WriteRecord(single);
                }
                index++;
            }
        }

        /// <summary>
        /// Returns true when every CR (13) is immediately followed by LF (10) and no LF appears on
        /// its own; empty input returns true. Example: bytes 13 10 give true, while 10 alone or a
        /// final 13 give false.
        /// </summary>
        private bool HasOnlyCrLfLineEnds(byte[] data)
        {
            int index = 0;
            while (index < data.Length) {
                if (data[index] == 13) {
                    if (index + 1 < data.Length && data[index + 1] == 10) {
                        // Skipping the LF here means the loop never sees it as a lone LF.
                        index++;
                    }
                    else {
                        return false;
                    }
                }
                else if (data[index] == 10) {
                    return false;
                }
                index++;
            }
            return true;
        }

        /// <summary>
        /// Fallback used by the constructor when reading SynchronizationContext throws.
        /// </summary>
        private static bool DefaultGuiAvailable = true;

        /// <summary>
        /// Three labels for indexes 0 to 2; nothing in this class reads them.
        /// </summary>
        internal static string[] ModeNames = new string[] {
            "CLIENT",
            "SERVER",
            "INFO"
        };
        
        /// <summary>
        /// Static, so the lazy HTTP-context lookup in GetCachedHttpContext is shared by every
        /// RecordingSession.
        /// </summary>
        private static bool httpContextLoaded = false;
        private static object httpContext = null;
    }
}

#pragma warning restore 1591
