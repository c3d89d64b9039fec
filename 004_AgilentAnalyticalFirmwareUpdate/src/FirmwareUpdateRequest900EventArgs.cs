namespace Agilent.Analytical.FirmwareUpdate
{
    /// <summary>
    /// Firmware update request event args carrying the component to update
    /// </summary>
    public class FirmwareUpdateRequest900EventArgs : FirmwareUpdateRequestEventArgs
    {
        #region Public Properties

        /// <summary>
        /// Gets the component to update
        /// </summary>
        public FirmwareUpdateComponent990 Component
        {
            get
            {
                return m_component;
            }
        }

        #endregion Public Properties

        #region Constructors

        /// <summary>
        /// Adds the chosen 990 component to the file path carried by the base request. The control
        /// uses it to send the request to the matching board.
        /// </summary>
        public FirmwareUpdateRequest900EventArgs(string filePath, FirmwareUpdateComponent990 component)
            : base(filePath)
        {
            m_component = component;
        }

        #endregion Constructors

        #region Private Members

        private FirmwareUpdateComponent990 m_component;

        #endregion Private Members
    }
}
