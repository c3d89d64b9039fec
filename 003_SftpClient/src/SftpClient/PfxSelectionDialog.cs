/*
 * Prompts for a password in a fixed-size dialog. OK and Cancel set the dialog result and are wired
 * to Enter and Escape, and a check box switches the password between masked and visible.
 */
using System.Runtime;
using System.Runtime.CompilerServices;
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace SftpClient
{
	internal sealed class PfxSelectionDialog : Form
	{
		private Button okButton;
		private Button cancelButton;
		private TextBox passwordTextBox;
		private Label passwordLabel;
		private CheckBox showPasswordCheckBox;

		private IContainer components = null;

		public PfxSelectionDialog()
		{
			InitializeComponent();
		}

		[SpecialName]
		public String GetPassword()
		{
			return passwordTextBox.Text;
		}

		[SpecialName]
		public bool IsShowPasswordChecked()
		{
			return showPasswordCheckBox.Checked;
		}

		private void ShowPasswordCheckBox_CheckedChanged(object obj, EventArgs e)
		{
			if (showPasswordCheckBox.Checked)
			{
				// A null PasswordChar turns masking off so the text shows as typed; unchecking
				// restores '*', the mask InitializeComponent starts with.
				passwordTextBox.PasswordChar = '\0';
			}
			else
			{
				passwordTextBox.PasswordChar = '*';
			}
		}

		protected override void Dispose(bool _disposing)
		{
			if (_disposing && components != null)
			{
				components.Dispose();
			}
			base.Dispose(_disposing);
		}

		private void InitializeComponent()
		{
			okButton = new Button();
			cancelButton = new Button();
			passwordTextBox = new TextBox();
			passwordLabel = new Label();
			showPasswordCheckBox = new CheckBox();
			SuspendLayout();
			okButton.DialogResult = DialogResult.OK;
			okButton.Location = new Point(260, 38);
			okButton.Name = "A";
			okButton.Size = new Size(75, 23);
			okButton.TabIndex = 3;
			okButton.Text = "&OK";
			okButton.UseVisualStyleBackColor = true;
			cancelButton.DialogResult = DialogResult.Cancel;
			cancelButton.Location = new Point(341, 38);
			cancelButton.Name = "R";
			cancelButton.Size = new Size(75, 23);
			cancelButton.TabIndex = 4;
			cancelButton.Text = "&Cancel";
			cancelButton.UseVisualStyleBackColor = true;
			passwordTextBox.Location = new Point(74, 12);
			passwordTextBox.Name = "L";
			passwordTextBox.Size = new Size(342, 20);
			passwordTextBox.TabIndex = 1;
			passwordTextBox.PasswordChar = '*';
			passwordLabel.AutoSize = true;
			passwordLabel.Location = new Point(12, 15);
			passwordLabel.Name = "u";
			passwordLabel.Size = new Size(56, 13);
			passwordLabel.TabIndex = 0;
			passwordLabel.Text = "&Password:";
			showPasswordCheckBox.AutoSize = true;
			showPasswordCheckBox.Location = new Point(15, 38);
			showPasswordCheckBox.Name = "o";
			showPasswordCheckBox.Size = new Size(102, 17);
			showPasswordCheckBox.TabIndex = 2;
			showPasswordCheckBox.Text = "&Show Password";
			showPasswordCheckBox.UseVisualStyleBackColor = true;
			showPasswordCheckBox.CheckedChanged += ShowPasswordCheckBox_CheckedChanged;
			AcceptButton = okButton;
			AutoScaleDimensions = new SizeF(6f, 13f);
			AutoScaleMode = AutoScaleMode.Font;
			CancelButton = cancelButton;
			ClientSize = new Size(428, 73);
			Controls.Add(showPasswordCheckBox);
			Controls.Add(passwordLabel);
			Controls.Add(passwordTextBox);
			Controls.Add(cancelButton);
			Controls.Add(okButton);
			FormBorderStyle = FormBorderStyle.FixedDialog;
			Name = "R";
			StartPosition = FormStartPosition.CenterParent;
			Text = "Enter Password";
			ResumeLayout(performLayout: false);
			PerformLayout();
		}
	}
}
