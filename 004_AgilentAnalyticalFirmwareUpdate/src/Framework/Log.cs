using System;

namespace Agilent.Analytical.FirmwareUpdate
{
    /// <summary>
    /// The plug-in's shared log. The release, its connector and the install services write to it,
    /// and the visible control shows each entry in its log box.
    /// </summary>
    public static class Log
    {
        /// <summary>
        /// Raised for every entry, on the thread that wrote it.
        /// </summary>
        public static event EventHandler<LogEntryEventArgs> EntryAdded;

        public static void NewEntry(string entry)
        {
            Raise(new LogEntryEventArgs(entry, null));
        }

        public static void NewEntry(Exception exception)
        {
            Raise(new LogEntryEventArgs(null, exception));
        }

        private static void Raise(LogEntryEventArgs args)
        {
            EntryAdded?.Invoke(null, args);
        }
    }

    public class LogEntryEventArgs : EventArgs
    {
        public LogEntryEventArgs(string logEntry, Exception exception)
        {
            m_logEntry = logEntry;
            m_exception = exception;
        }

        public string LogEntry
        {
            get { return m_logEntry; }
        }

        public Exception Exception
        {
            get { return m_exception; }
        }

        private readonly string m_logEntry;
        private readonly Exception m_exception;
    }
}
