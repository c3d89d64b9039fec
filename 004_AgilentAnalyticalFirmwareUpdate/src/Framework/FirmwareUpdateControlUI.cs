using System;
using System.Drawing;
using System.Windows.Forms;

namespace Agilent.Analytical.FirmwareUpdate
{
    /// <summary>
    /// A firmware-update user interface that the desktop program creates by assembly-qualified
    /// name: it shows TitleText at its top, is told the instrument type and image, and raises
    /// Connected and Disconnected so the program can lock its navigation meanwhile.
    /// </summary>
    public class FirmwareUpdateControlUI : UserControl
    {
        public FirmwareUpdateControlUI()
        {
            m_titleLabel = new Label();
            m_titleLabel.Dock = DockStyle.Top;
            m_titleLabel.Height = 36;
            m_titleLabel.TextAlign = ContentAlignment.MiddleLeft;
            m_titleLabel.Font = new Font(Font.FontFamily, 14F, FontStyle.Bold);
            Controls.Add(m_titleLabel);
        }

        public event EventHandler Connected;
        public event EventHandler Disconnected;

        public string TitleText
        {
            get { return m_titleLabel.Text; }
            set { m_titleLabel.Text = value; }
        }

        public string InstrumentType { get; set; }

        public Image InstrumentImage { get; set; }

        protected virtual void OnConnected(EventArgs e)
        {
            Connected?.Invoke(this, e);
        }

        protected virtual void OnDisconnected(EventArgs e)
        {
            Disconnected?.Invoke(this, e);
        }

        private readonly Label m_titleLabel;
    }
}
