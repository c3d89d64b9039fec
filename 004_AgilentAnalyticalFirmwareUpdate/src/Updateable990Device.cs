namespace Agilent.Analytical.FirmwareUpdate
{
    /// <summary>
    /// Holds one version entry per 990 board. RetrieveVersionInfo replaces these with new
    /// UpdateableComponent objects on each successful read.
    /// </summary>
    public class Updateable990Device : UpdateableDevice
    {
        #region Public Properties
        /// <summary>
        /// Gets or sets the information for charge board
        /// </summary>
        public UpdateableComponent ChargeBoard
        {
            get
            {
                return m_cb;
            }
            set
            {
                m_cb = value;
            }
        }

        /// <summary>
        /// Gets or sets the information for channel 1
        /// </summary>
        public UpdateableComponent Channel1
        {
            get
            {
                return m_channel1;
            }
            set
            {
                m_channel1 = value;
            }
        }

        /// <summary>
        /// Gets or sets the information for channel 2
        /// </summary>
        public UpdateableComponent Channel2
        {
            get
            {
                return m_channel2;
            }
            set
            {
                m_channel2 = value;
            }
        }

        /// <summary>
        /// Gets or sets the information for channel 3
        /// </summary>
        public UpdateableComponent Channel3
        {
            get
            {
                return m_channel3;
            }
            set
            {
                m_channel3 = value;
            }
        }

        /// <summary>
        /// Gets or sets the information for channel 4
        /// </summary>
        public UpdateableComponent Channel4
        {
            get
            {
                return m_channel4;
            }
            set
            {
                m_channel4 = value;
            }
        }

        /// <summary>
        /// Gets or sets the information for mainboard
        /// </summary>
        public UpdateableComponent MainBoard
        {
            get
            {
                return m_mainBoard;
            }
            set
            {
                m_mainBoard = value;
            }
        }

        /// <summary>
        /// Gets or sets the information for pump 1
        /// </summary>
        public UpdateableComponent Pump1
        {
            get
            {
                return m_pump1;
            }
            set
            {
                m_pump1 = value;
            }
        }

        /// <summary>
        /// Gets or sets the information for pump 2
        /// </summary>
        public UpdateableComponent Pump2
        {
            get
            {
                return m_pump2;
            }
            set
            {
                m_pump2 = value;
            }
        }

        /// <summary>
        /// Gets or sets the information for gasifier
        /// </summary>
        public UpdateableComponent Gasifier
        {
            get { return m_gasifier; }
            set { m_gasifier = value; }
        }

        #endregion Public Properties

        #region Private Members

        /// <summary>
        /// Every slot starts as an empty component, never null, so the Label checks in
        /// CreateSubComponentList can read it before any version is read.
        /// </summary>
        private UpdateableComponent m_channel1 = new UpdateableComponent();
        private UpdateableComponent m_channel2 = new UpdateableComponent();
        private UpdateableComponent m_channel3 = new UpdateableComponent();
        private UpdateableComponent m_channel4 = new UpdateableComponent();
        private UpdateableComponent m_mainBoard = new UpdateableComponent();
        private UpdateableComponent m_pump1 = new UpdateableComponent();
        private UpdateableComponent m_pump2 = new UpdateableComponent();
        /// <summary>
        /// An empty Label on this slot makes the control show "LAB Version"; a non-empty one shows
        /// "Mobile Version".
        /// </summary>
        private UpdateableComponent m_cb = new UpdateableComponent();
        private UpdateableComponent m_gasifier = new UpdateableComponent();

        #endregion Private Members

        #region Constructors

        public Updateable990Device(string model, string serial)
            : base(model, serial)
        {
        }

        #endregion Constructors
    }
}
