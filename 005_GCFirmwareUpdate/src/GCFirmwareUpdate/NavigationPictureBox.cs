using System.Windows.Forms;

namespace GCFirmwareUpdate {
	/// <summary>
	/// A picture that takes the user somewhere when clicked: the home tiles and the tiles of a
	/// SelectionPanel.
	/// </summary>
	public class NavigationPictureBox : PictureBox {
		public NavigationPictureBox() {
			Cursor = Cursors.Hand;
			SizeMode = PictureBoxSizeMode.Zoom;
		}
	}
}
