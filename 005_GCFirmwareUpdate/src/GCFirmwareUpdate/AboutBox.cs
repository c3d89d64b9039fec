using System.Drawing;
using System.Reflection;
using System.Windows.Forms;

namespace GCFirmwareUpdate {
	/// <summary>
	/// The dialog the help picture opens: the program's name and version.
	/// </summary>
	public class AboutBox : Form {
		public AboutBox() {
			Assembly assembly = typeof(AboutBox).Assembly;
			// Null when the assembly has no title attribute; the assembly name is shown then.
			AssemblyTitleAttribute title = (AssemblyTitleAttribute)System.Attribute.GetCustomAttribute(assembly, typeof(AssemblyTitleAttribute));

			Label nameLabel = new Label();
			nameLabel.Name = "nameLabel";
			nameLabel.Text = title != null ? title.Title : assembly.GetName().Name;
			nameLabel.Font = new Font(Font, FontStyle.Bold);
			nameLabel.SetBounds(20, 20, 300, 24);

			Label versionLabel = new Label();
			versionLabel.Name = "versionLabel";
			versionLabel.Text = "Version " + assembly.GetName().Version;
			versionLabel.SetBounds(20, 50, 300, 24);

			Button okButton = new Button();
			okButton.Text = "OK";
			// When shown modally, this result closes the dialog; as AcceptButton, Enter does the
			// same.
			okButton.DialogResult = DialogResult.OK;
			okButton.SetBounds(240, 90, 80, 28);

			Text = "About " + nameLabel.Text;
			ClientSize = new Size(340, 130);
			FormBorderStyle = FormBorderStyle.FixedDialog;
			MaximizeBox = false;
			MinimizeBox = false;
			ShowInTaskbar = false;
			// CenterParent only applies when the dialog is shown with an owner.
			StartPosition = FormStartPosition.CenterParent;
			AcceptButton = okButton;
			Controls.Add(nameLabel);
			Controls.Add(versionLabel);
			Controls.Add(okButton);
		}
	}
}
