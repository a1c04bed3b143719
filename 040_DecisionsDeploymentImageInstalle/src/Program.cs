/*
 * Entry point that enables visual styles, keeps GDI text rendering, and runs MainForm's message
 * loop until that form closes.
 */
using System;
using System.Windows.Forms;

namespace Decisions.DeploymentImageInstaller
{
	static class Program
	{
		/// <summary>
		/// Opens the installer's form.
		/// </summary>
		[STAThread]
		static void Main()
		{
			Application.EnableVisualStyles();
			Application.SetCompatibleTextRenderingDefault(false);
			Application.Run(new MainForm());
		}
	}
}
