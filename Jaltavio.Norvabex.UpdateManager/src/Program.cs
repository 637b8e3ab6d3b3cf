using System;
using System.Windows.Forms;

namespace Jaltavio.Norvabex.UpdateManager
{
	static class Program
	{
		/// <summary>
		/// The /hidden switch starts the update manager minimized and out of the taskbar.
		/// </summary>
		[STAThread]
		static void Main(string[] args)
		{
			Application.EnableVisualStyles();
			Application.SetCompatibleTextRenderingDefault(false);
			bool showForm = Array.IndexOf(args, "/hidden") < 0;
			SingleApplication.Run(new Form1(), showForm);
		}
	}
}
