/*
 * Keeps one copy of the update manager per machine by taking a named global mutex built from the
 * executable's file name. If another process already owns that mutex, Run asks the running copy
 * over IPC remoting to show its window and closes this form instead of starting a message loop.
 * The mutex lives in a static field, so the handle stays referenced while the form runs.
 */
using System;
using System.IO;
using System.Threading;
using System.Reflection;
using System.Windows.Forms;
using System.Runtime.Remoting.Channels;
using System.Runtime.Remoting.Channels.Ipc;
using Jaltavio.Norvabex.UpdateManagerInterfaces;

namespace Jaltavio.Norvabex.UpdateManager
{

	public class SingleApplication
	{
		/// <summary>
		/// Set by IsAlreadyRunning and never released here.
		/// </summary>
		static Mutex mutex;

		static void SwitchToCurrentInstance()
		{
			ISingleUpdateManager singleUpdateManager = (ISingleUpdateManager)Activator.GetObject(
				typeof(ISingleUpdateManager),
				@"ipc://CalvaVexUpdateManager/CalvaVexUpdateManagerSUC");

			if (null != singleUpdateManager)
			{
				singleUpdateManager.ShowUserInterface();
			}
		}

		public static bool Run(Form frmMain, bool showForm)
		{
			if (IsAlreadyRunning(showForm))
			{
				// The URI must match the channel and object name the first instance registers for
				// StartupChecker.
				SwitchToCurrentInstance();
				frmMain.Close();
				return false;
			}
			else
			{
				if (!showForm)
				{
					frmMain.WindowState = FormWindowState.Minimized;
					frmMain.ShowInTaskbar = false;
				}
				// Blocks until the form closes, so true is returned only after the message loop
				// ends.
				Application.Run(frmMain);
				return true;
			}
		}

		static bool IsAlreadyRunning(bool showForm)
		{
			string strLoc = Assembly.GetExecutingAssembly().Location;

			if (null != strLoc)
			{
				FileSystemInfo file = new FileInfo(strLoc);
				// For example, "App.EXE" gives the name "Global\app.exe".
				string mutexname = file.Name.ToLower();

				try
				{
					bool createdNew;
					mutex = new Mutex(true, @"Global\" + mutexname, out createdNew);

					return (!createdNew);
				}
				catch (System.UnauthorizedAccessException)
				{
					if (showForm)
					{
						MessageBox.Show(
							"The update manager is already running by another user.  Log in as that user to work with the update manager.",
							"Already Running",
							MessageBoxButtons.OK,
							MessageBoxIcon.Asterisk);
					}
					Environment.Exit(0);
					return true;
				}
			}
			return false;
		}
	}
}
