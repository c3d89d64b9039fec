using System;
using System.Windows.Forms;

namespace GCFirmwareUpdate {
	static class Program {
		/// <summary>
		/// The program's start: shows the main window until it is closed.
		/// </summary>
		[STAThread]
		static void Main() {
			Application.EnableVisualStyles();
			Application.SetCompatibleTextRenderingDefault(false);
			Application.Run(new MainForm());
		}
	}
}
