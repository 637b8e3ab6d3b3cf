/*
 * Wraps one update controller set up for a separate hosted application. Load is the only way to
 * build an instance, and the constructor applies the proxy settings from the stored settings.
 * ApplyUpdate hands a downloaded update to the controller to install through an external process,
 * and Dispose releases the controller.
 */
using System;
using System.IO;
using System.Reflection;
using System.Diagnostics;

using Jaltavio.Norvabex.UpdateManager.Properties;

using Kjs.AppLife.Update.Controller;

namespace Jaltavio.Norvabex.UpdateManager
{
	/// <summary>
	/// Summary description for UpdateableApp.
	/// </summary>
	public class UpdateableApp : IDisposable
	{
		private UpdateController m_Controller;
		private bool disposed;
		private string m_Name;
		private string m_AppPath;
		/// <summary>
		/// Private, so instances come only from Load.
		/// </summary>
		private UpdateableApp()
		{
			this.m_Controller = new UpdateController();
			RefreshProxySettings();
		}

		public UpdateController Controller
		{
			get
			{
				if (this.disposed)
				{
					throw new ObjectDisposedException("Controller");
				}

				return this.m_Controller;
			}
		}

		public string Name
		{
			get
			{
				return m_Name;
			}
			private set
			{
				m_Name = value;
			}
		}

		public string ProcessName
		{
			get
			{
				// For example, "C:\apps\Host.exe" gives "Host", the name used to look up running
				// processes.
				return Path.GetFileNameWithoutExtension(AppPath);
			}
		}

		public string AppPath
		{
			get
			{
				return m_AppPath;
			}

			private set
			{
				m_AppPath = value;
			}
		}

		public Version Version
		{
			get
			{
				if (!string.IsNullOrEmpty(AppPath))
				{
					if (File.Exists(AppPath))
						return AssemblyName.GetAssemblyName(AppPath).Version;
				}
				else
				{
					return null;
				}
				return new Version("0.0.0.0");
			}
		}

		public static UpdateableApp Load(
			string appName,
			string hostExePath,
			Guid appId,
			string updateLocation,
			string publicKeyToken,
			string elevationType)
		{
			UpdateableApp updateableApp = new UpdateableApp();
			updateableApp.AppPath = hostExePath;
			updateableApp.Name = appName;

			updateableApp.Controller.ApplicationId = appId;
			updateableApp.Controller.UpdateLocation = updateLocation;
			updateableApp.Controller.PublicKeyToken = publicKeyToken;
			// Enum.Parse throws ArgumentException if the text is not an UpdateElevationType name.
			updateableApp.Controller.ElevationType = (UpdateElevationType)Enum.Parse(typeof(UpdateElevationType), elevationType);

			return updateableApp;
		}

		internal bool ApplyUpdate(bool showUI)
		{
			// Returns false when there is no current update or it has not finished downloading.
			if (m_Controller != null && m_Controller.CurrentUpdate != null)
			{
				if (m_Controller.CurrentUpdate.IsDownloaded)
				{
					bool foundRunningProcess = Process.GetProcessesByName(this.ProcessName).Length > 0;
					// Points the controller at the hosted application's process and path rather
					// than at this process.
					this.m_Controller.OverrideHostProcessInfo(this.ProcessName, this.AppPath);

					ApplyUpdateOptions options;
					if(!showUI)
						options = ApplyUpdateOptions.AutoClose;
					else
						options = ApplyUpdateOptions.HostProcessCanCancel;

					// The restart option is added only when the hosted app was not running when
					// checked, so a closed app is started after the update.
					if (!foundRunningProcess)
					{
						options = options | ApplyUpdateOptions.RestartApplication;
					}

					return m_Controller.ApplyUpdate(options | ApplyUpdateOptions.UsingExternalProcess);
				}
				return false;
			}
			return false;
		}

		#region IDisposable Members

		public void Dispose()
		{
			this.Dispose(true);
			GC.SuppressFinalize(this);
		}

		private void Dispose(bool disposing)
		{
			if (!this.disposed)
			{
				if (disposing)
				{
					this.m_Controller.Dispose();
				}
				this.disposed = true;
			}
		}

		#endregion IDisposable Members


		/// <summary>
		/// Public so the proxy can be reapplied after the settings change. An address that does not
		/// parse as a URI clears the proxy address instead of throwing.
		/// </summary>
		public void RefreshProxySettings()
		{
			m_Controller.AutoDetectProxy = Settings.Default.AutoDetectProxy;
			if (!String.IsNullOrEmpty(Settings.Default.ProxyAddress))
			{
				try
				{
					m_Controller.ProxyAddress = new Uri(Settings.Default.ProxyAddress);
				}
				catch (UriFormatException)
				{
					m_Controller.ProxyAddress = null;
				}
			}
			else
			{
				m_Controller.ProxyAddress = null;
			}
			m_Controller.ProxyUserName = Settings.Default.ProxyUserName;
			m_Controller.ProxyDomain = Settings.Default.ProxyDomain;
			m_Controller.ProxyPassword = Settings.Default.ProxyPassword;
			m_Controller.ProxyUseDefaultCredentials = Settings.Default.UseDefaultProxyCredentials;
			m_Controller.BypassProxyOnLocal = Settings.Default.BypassProxyLocal;
		}

		public override string ToString()
		{
			// ToString returns the process name, so display code shows the executable's name
			// without its extension.
			return ProcessName;
		}
	}
}
