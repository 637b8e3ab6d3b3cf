// Stand-in for AppLife Update's Kjs.AppLife.Update.Controller, a commercial update engine that no
// registry serves. It is not that engine: it holds the settings that the update manager sets and
// works on a local update folder. The managed executable with the highest version in the folder
// at UpdateLocation is the update when it is newer than Version; downloading copies the folder
// with progress events; applying copies it into the host application's folder. No network, no
// signature check, no elevation.
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;

namespace Kjs.AppLife.Update.Controller
{
    public enum UpdateElevationType
    {
        None,
        ElevateIfRequired
    }

    [Flags]
    public enum ApplyUpdateOptions
    {
        None = 0,
        AutoClose = 1,
        HostProcessCanCancel = 2,
        RestartApplication = 4,
        UsingExternalProcess = 8
    }

    public class DownloadUpdateProgressChangedEventArgs : EventArgs
    {
        public DownloadUpdateProgressChangedEventArgs(long downloadedBytes)
        {
            DownloadedBytes = downloadedBytes;
        }

        /// <summary>
        /// Bytes of the current update downloaded so far.
        /// </summary>
        public long DownloadedBytes { get; private set; }
    }

    public class AvailableUpdate
    {
        internal AvailableUpdate(string folder, long size)
        {
            Folder = folder;
            Size = size;
        }

        internal string Folder { get; private set; }

        internal string DownloadFolder { get; set; }

        public long Size { get; private set; }

        public bool IsDownloaded { get; internal set; }
    }

    public class UpdateController : IDisposable
    {
        private string m_HostPath;

        public event EventHandler<DownloadUpdateProgressChangedEventArgs> DownloadUpdateProgressChanged;

        public Guid ApplicationId { get; set; }

        /// <summary>
        /// The folder that holds the newest build.
        /// </summary>
        public string UpdateLocation { get; set; }

        public string PublicKeyToken { get; set; }

        public UpdateElevationType ElevationType { get; set; }

        public bool AutoDetectProxy { get; set; }

        public Uri ProxyAddress { get; set; }

        public string ProxyUserName { get; set; }

        public string ProxyDomain { get; set; }

        public string ProxyPassword { get; set; }

        public bool ProxyUseDefaultCredentials { get; set; }

        public bool BypassProxyOnLocal { get; set; }

        /// <summary>
        /// The installed version that an update must be newer than.
        /// </summary>
        public Version Version { get; set; }

        public AvailableUpdate CurrentUpdate { get; private set; }

        /// <summary>
        /// Sets CurrentUpdate to the build at UpdateLocation when it is newer than Version, else to
        /// null, and tells which.
        /// </summary>
        public bool CheckForUpdate()
        {
            CurrentUpdate = null;
            if (string.IsNullOrEmpty(UpdateLocation) || !Directory.Exists(UpdateLocation))
            {
                return false;
            }

            var files = Directory.GetFiles(UpdateLocation, "*", SearchOption.AllDirectories);
            var newest = files.Where(f => f.EndsWith(".exe", StringComparison.OrdinalIgnoreCase))
                .Select(f => AssemblyName.GetAssemblyName(f).Version)
                .OrderByDescending(v => v)
                .FirstOrDefault();
            if (newest == null || (Version != null && newest <= Version))
            {
                return false;
            }

            CurrentUpdate = new AvailableUpdate(UpdateLocation, files.Sum(f => new FileInfo(f).Length));
            return true;
        }

        /// <summary>
        /// Copies the current update into a download folder, raising DownloadUpdateProgressChanged
        /// with the bytes copied so far after each block.
        /// </summary>
        public void DownloadUpdate()
        {
            var update = CurrentUpdate;
            if (update == null)
            {
                throw new InvalidOperationException("There is no update to download.");
            }

            update.DownloadFolder = Path.Combine(Path.GetTempPath(), "AppLifeDownloads", ApplicationId.ToString("N"));
            if (Directory.Exists(update.DownloadFolder))
            {
                Directory.Delete(update.DownloadFolder, true);
            }

            long downloaded = 0;
            var block = new byte[64 * 1024];
            foreach (var file in Directory.GetFiles(update.Folder, "*", SearchOption.AllDirectories))
            {
                var target = Path.Combine(update.DownloadFolder, file.Substring(update.Folder.Length).TrimStart(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar));
                Directory.CreateDirectory(Path.GetDirectoryName(target));
                using (var source = File.OpenRead(file))
                using (var destination = File.Create(target))
                {
                    int read;
                    while ((read = source.Read(block, 0, block.Length)) > 0)
                    {
                        destination.Write(block, 0, read);
                        downloaded += read;
                        var handler = DownloadUpdateProgressChanged;
                        if (handler != null)
                        {
                            handler(this, new DownloadUpdateProgressChangedEventArgs(downloaded));
                        }
                    }
                }
            }
            update.IsDownloaded = true;
        }

        /// <summary>
        /// Names the application that ApplyUpdate updates and restarts.
        /// </summary>
        public void OverrideHostProcessInfo(string processName, string hostPath)
        {
            m_HostPath = hostPath;
        }

        /// <summary>
        /// Copies the downloaded update into the host application's folder, then starts the host
        /// application when RestartApplication is set.
        /// </summary>
        public bool ApplyUpdate(ApplyUpdateOptions options)
        {
            var update = CurrentUpdate;
            if (update == null || !update.IsDownloaded || string.IsNullOrEmpty(m_HostPath))
            {
                return false;
            }

            var targetFolder = Path.GetDirectoryName(m_HostPath);
            foreach (var file in Directory.GetFiles(update.DownloadFolder, "*", SearchOption.AllDirectories))
            {
                var target = Path.Combine(targetFolder, file.Substring(update.DownloadFolder.Length + 1));
                Directory.CreateDirectory(Path.GetDirectoryName(target));
                File.Copy(file, target, true);
            }
            CurrentUpdate = null;

            if ((options & ApplyUpdateOptions.RestartApplication) != 0 && File.Exists(m_HostPath))
            {
                Process.Start(new ProcessStartInfo(m_HostPath) { UseShellExecute = false });
            }
            return true;
        }

        public void Dispose()
        {
            CurrentUpdate = null;
        }
    }
}
