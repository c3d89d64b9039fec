using System;

namespace Agilent.Analytical.FirmwareUpdate
{
    /// <summary>
    /// A firmware release for one instrument at an address: connects to it, reads its versions
    /// (ConnectedDevice) and installs firmware, reporting through its events. The events may be
    /// raised off the UI thread.
    /// </summary>
    public abstract class FirmwareRelease
    {
        protected FirmwareRelease(string address)
        {
            m_address = address;
        }

        #region Events
        public event EventHandler<ErrorOccurredEventArgs> ErrorOccurred;
        public event EventHandler<ProgressEventArgs> ProgressChanged;
        public event EventHandler<StatusEventArgs> StatusChanged;
        public event EventHandler<UpdateCompletedEventArgs> UpdateCompleted;
        public event EventHandler<DisconnectedEventArgs> Disconnected;

        /// <summary>
        /// Raised when the instrument's versions have been read into ConnectedDevice.
        /// </summary>
        public event EventHandler VersionAquired;
        #endregion

        #region Public Properties
        public string Address
        {
            get { return m_address; }
        }

        /// <summary>
        /// Read by VersionAquired handlers, so it must be filled before that event is raised.
        /// </summary>
        public abstract UpdateableDevice ConnectedDevice { get; }

        public virtual bool RebootAfterUpdate
        {
            get { return false; }
        }
        #endregion

        #region Public Methods
        /// <summary>
        /// The control stores the result as its connected state.
        /// </summary>
        public abstract bool Connect();

        public abstract void Disconnect();

        public abstract void BeginUpdate(string fwUpdateFile);
        #endregion

        #region Protected Methods
        /// <summary>
        /// Logs the error, then raises ErrorOccurred.
        /// </summary>
        protected virtual void OnErrorOccurred(ErrorOccurredEventArgs e)
        {
            // Both log entries are written before any ErrorOccurred handler runs. A Log handler
            // records the last entry, which a connect-failure message then shows.
            Log.NewEntry(e.Message);
            if (e.Exception != null)
            {
                Log.NewEntry(e.Exception);
            }

            ErrorOccurred?.Invoke(this, e);
        }

        protected virtual void OnProgressChanged(ProgressEventArgs e)
        {
            ProgressChanged?.Invoke(this, e);
        }

        protected virtual void OnStatusChanged(StatusEventArgs e)
        {
            StatusChanged?.Invoke(this, e);
        }

        protected virtual void OnUpdateCompleted(UpdateCompletedEventArgs e)
        {
            UpdateCompleted?.Invoke(this, e);
        }

        protected virtual void OnDisconnected(DisconnectedEventArgs e)
        {
            Disconnected?.Invoke(this, e);
        }

        protected virtual void OnVersionAquired()
        {
            VersionAquired?.Invoke(this, EventArgs.Empty);
        }
        #endregion

        private readonly string m_address;
    }

    public class ErrorOccurredEventArgs : EventArgs
    {
        /// <summary>
        /// The shorter constructors give a non-critical error with no exception.
        /// </summary>
        public ErrorOccurredEventArgs(string message)
            : this(message, null, false)
        {
        }

        public ErrorOccurredEventArgs(string message, bool critical)
            : this(message, null, critical)
        {
        }

        /// <param name="critical">True when the error ends the update.</param>
        public ErrorOccurredEventArgs(string message, Exception exception, bool critical)
        {
            Message = message;
            Exception = exception;
            Critical = critical;
        }

        public string Message { get; private set; }

        public Exception Exception { get; private set; }

        public bool Critical { get; private set; }
    }

    public class ProgressEventArgs : EventArgs
    {
        /// <param name="progress">Percent done, 0 to 100.</param>
        public ProgressEventArgs(int progress)
        {
            Progress = progress;
        }

        public int Progress { get; private set; }
    }

    public class StatusEventArgs : EventArgs
    {
        public StatusEventArgs(string status)
        {
            Status = status;
        }

        public string Status { get; private set; }
    }

    public class UpdateCompletedEventArgs : EventArgs
    {
        /// <summary>
        /// versionsChanged follows success, so a failed update reports that the versions are
        /// unchanged.
        /// </summary>
        public UpdateCompletedEventArgs(bool success)
            : this(success, success)
        {
        }

        /// <param name="versionsChanged">Whether the instrument may now report other versions.</param>
        public UpdateCompletedEventArgs(bool success, bool versionsChanged)
        {
            Success = success;
            VersionsChanged = versionsChanged;
        }

        public bool Success { get; private set; }

        public bool VersionsChanged { get; private set; }
    }

    public class DisconnectedEventArgs : EventArgs
    {
        /// <param name="requested">True when the release itself closed the connection.</param>
        public DisconnectedEventArgs(bool requested)
        {
            Requested = requested;
        }

        public bool Requested { get; private set; }
    }
}
