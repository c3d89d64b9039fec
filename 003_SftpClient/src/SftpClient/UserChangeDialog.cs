/*
 * Collects a username and a masked password in a fixed-size dialog whose OK and Cancel buttons
 * close it with matching results; callers read both fields afterwards. LocalizeText replaces the
 * title, labels and button captions from a resource manager and does nothing when given null.
 */
using System.Resources;
using System.Runtime;
using System.Runtime.CompilerServices;
using System;
using System.Drawing;
using System.Windows.Forms;

namespace SftpClient
{
	internal sealed class UserChangeDialog : Form
	{
		private Label usernameLabel;

		private TextBox usernameTextBox;

		private TextBox passwordTextBox;

		private Button okButton;

		private Button cancelButton;

		private Label passwordLabel;

		[SpecialName]
		public String GetUsername()
		{
			return usernameTextBox.Text;
		}

		[SpecialName]
		public String GetPassword()
		{
			return passwordTextBox.Text;
		}

		public void LocalizeText(ResourceManager strLoc)
		{
			if (strLoc != null)
			{
				// A key missing from the resources makes GetString return null, leaving that text
				// empty.
				Text = strLoc.GetString("Logon_Title");
				usernameLabel.Text = strLoc.GetString("Username");
				passwordLabel.Text = strLoc.GetString("Password");
				okButton.Text = strLoc.GetString("OK");
				cancelButton.Text = strLoc.GetString("Cancel");
			}
		}

		public UserChangeDialog()
		{
			InitializeComponent();
		}

		private void InitializeComponent()
		{
			usernameLabel = new Label();
			passwordLabel = new Label();
			usernameTextBox = new TextBox();
			passwordTextBox = new TextBox();
			okButton = new Button();
			cancelButton = new Button();
			SuspendLayout();
			usernameLabel.AutoSize = true;
			usernameLabel.Location = new Point(12, 15);
			usernameLabel.Name = "W";
			usernameLabel.Size = new Size(58, 13);
			usernameLabel.TabIndex = 0;
			usernameLabel.Text = "Username:";
			passwordLabel.AutoSize = true;
			passwordLabel.Location = new Point(12, 41);
			passwordLabel.Name = "o";
			passwordLabel.Size = new Size(56, 13);
			passwordLabel.TabIndex = 1;
			passwordLabel.Text = "Password:";
			usernameTextBox.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
			usernameTextBox.Location = new Point(76, 12);
			usernameTextBox.Name = "A";
			usernameTextBox.Size = new Size(226, 20);
			usernameTextBox.TabIndex = 0;
			passwordTextBox.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
			passwordTextBox.Location = new Point(76, 38);
			passwordTextBox.Name = "R";
			passwordTextBox.PasswordChar = '*';
			passwordTextBox.Size = new Size(226, 20);
			passwordTextBox.TabIndex = 1;
			okButton.Anchor = AnchorStyles.Top | AnchorStyles.Right;
			okButton.DialogResult = DialogResult.OK;
			okButton.Location = new Point(146, 64);
			okButton.Name = "L";
			okButton.Size = new Size(75, 23);
			okButton.TabIndex = 3;
			okButton.Text = "OK";
			cancelButton.Anchor = AnchorStyles.Top | AnchorStyles.Right;
			cancelButton.DialogResult = DialogResult.Cancel;
			cancelButton.Location = new Point(227, 64);
			cancelButton.Name = "u";
			cancelButton.Size = new Size(75, 23);
			cancelButton.TabIndex = 4;
			cancelButton.Text = "Cancel";
			AcceptButton = okButton;
			CancelButton = cancelButton;
			ClientSize = new Size(314, 99);
			Controls.Add(cancelButton);
			Controls.Add(okButton);
			Controls.Add(passwordTextBox);
			Controls.Add(usernameTextBox);
			Controls.Add(passwordLabel);
			Controls.Add(usernameLabel);
			FormBorderStyle = FormBorderStyle.FixedDialog;
			Name = "UserSelectorForm";
			StartPosition = FormStartPosition.CenterParent;
			Text = "Enter a Username and Password";
			ResumeLayout(performLayout: false);
			PerformLayout();
		}
	}
}
