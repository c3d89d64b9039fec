/*
 * Shows a resizable multiline text box, filled from the constructor argument, with Ok and Cancel
 * buttons that close the form; callers read the edited text through GetData.
 */
using System.Runtime;
using System.Runtime.CompilerServices;
using System;
using System.Drawing;
using System.Windows.Forms;

namespace SftpClient
{
	internal sealed class DataEntryForm2 : Form
	{
		private Button okButton;

		private Button cancelButton;

		private TextBox dataTextBox;

		public DataEntryForm2(String _data)
		{
			InitializeComponent();
			// SetData must run after InitializeComponent, which creates the text box.
			SetData(_data);
		}

		private void InitializeComponent()
		{
			dataTextBox = new TextBox();
			okButton = new Button();
			cancelButton = new Button();
			SuspendLayout();
			dataTextBox.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
			dataTextBox.Location = new Point(12, 12);
			dataTextBox.Multiline = true;
			dataTextBox.Name = "e";
			dataTextBox.ScrollBars = ScrollBars.Both;
			dataTextBox.Size = new Size(518, 286);
			dataTextBox.TabIndex = 0;
			okButton.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
			okButton.DialogResult = DialogResult.OK;
			okButton.Location = new Point(374, 304);
			okButton.Name = "w";
			okButton.Size = new Size(75, 23);
			okButton.TabIndex = 1;
			okButton.Text = "Ok";
			cancelButton.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
			cancelButton.DialogResult = DialogResult.Cancel;
			cancelButton.Location = new Point(455, 304);
			cancelButton.Name = "h";
			cancelButton.Size = new Size(75, 23);
			cancelButton.TabIndex = 2;
			cancelButton.Text = "Cancel";
			ClientSize = new Size(542, 339);
			Controls.Add(cancelButton);
			Controls.Add(okButton);
			Controls.Add(dataTextBox);
			Name = "v";
			Text = "Enter Data";
			ResumeLayout(performLayout: false);
			PerformLayout();
		}

		[SpecialName]
		public String GetData()
		{
			return dataTextBox.Text;
		}

		[SpecialName]
		public void SetData(String _value)
		{
			dataTextBox.Text = _value;
		}
	}
}
