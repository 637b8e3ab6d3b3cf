using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Reflection.Emit;
using System.Threading;
using System.Windows.Forms;
using Jaltavio.Norvabex.UpdateManager;
using Jaltavio.Norvabex.UpdateManagerInterfaces;
using Kjs.AppLife.Update.Controller;
using Xunit;

namespace Jaltavio.Tests
{
    /// <summary>
    /// Starts the update manager's window hidden, as Program.Main does for /hidden, on its own UI
    /// thread, over the two applications of this assembly's App.config: Installed (1.0.0.0) and Missing.
    /// </summary>
    public class MainWindowFixture : IDisposable
    {
        /// <summary>
        /// Installed copies live at Vendor/&lt;app&gt;/&lt;app&gt;.exe, the path Installed(app)
        /// reads versions from.
        /// </summary>
        public static readonly string Vendor = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Sample Vendor", "JaltavioTests");
        /// <summary>
        /// Resolved against the current directory when the type is first used.
        /// </summary>
        public static readonly string Updates = Path.GetFullPath("JaltavioTestUpdates");
        public readonly Form1 Window;
        /// <summary>
        /// Taken once, right after the window is shown and before any test changes what is
        /// installed.
        /// </summary>
        public readonly string[] ListedAtStart;
        private readonly Thread m_UiThread;

        public MainWindowFixture()
        {
            // Window is still null here, so this only deletes both folders left from an earlier
            // run.
            Dispose();
            // Only Installed is built; Missing has no file, so it lists as 0.0.0.0.
            BuildApp(Path.Combine(Vendor, "Installed", "Installed.exe"), new Version(1, 0, 0, 0));
            Window = new Form1();
            var shown = new ManualResetEventSlim();
            // Subscribed before the thread starts so the Shown event can't be missed.
            Window.Shown += (sender, e) => shown.Set();
            m_UiThread = new Thread(() => SingleApplication.Run(Window, false));
            // WinForms needs an STA thread, and the apartment must be set before Start.
            m_UiThread.SetApartmentState(ApartmentState.STA);
            m_UiThread.Start();
            shown.Wait(30000);
            ListedAtStart = Listed();
        }

        public T Ui<T>(Func<T> read)
        {
            // Invoke runs the delegate synchronously on the window's thread and returns its result
            // as object. Callers with nothing to read return 0.
            return (T)Window.Invoke(read);
        }

        public Control Find(Form form, string name)
        {
            // Searches child controls recursively; Single throws unless exactly one control has
            // that name.
            return form.Controls.Find(name, true).Single();
        }

        public string[] Listed()
        {
            return Ui(() => ((ListView)Find(Window, "m_LstApplications")).Items.Cast<ListViewItem>()
                .Select(i => i.SubItems[0].Text + " " + i.SubItems[1].Text).ToArray());
        }

        public static void BuildApp(string path, Version version)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            var name = new AssemblyName(Path.GetFileNameWithoutExtension(path)) { Version = version };
            // Save access writes the assembly into the target directory instead of only keeping it
            // in memory.
            var assembly = AppDomain.CurrentDomain.DefineDynamicAssembly(name, AssemblyBuilderAccess.Save, Path.GetDirectoryName(path));
            var type = assembly.DefineDynamicModule(name.Name, Path.GetFileName(path)).DefineType("Program");
            // The Main body is a single ret, only enough for a valid entry point; what matters is
            // the version in the file's metadata.
            var main = type.DefineMethod("Main", MethodAttributes.Public | MethodAttributes.Static, typeof(void), Type.EmptyTypes);
            main.GetILGenerator().Emit(OpCodes.Ret);
            type.CreateType();
            assembly.SetEntryPoint(main);
            // Save takes a file name relative to the directory given to DefineDynamicAssembly.
            assembly.Save(Path.GetFileName(path));
        }

        public void Dispose()
        {
            if (Window != null)
            {
                // The close runs on the UI thread, and Join lets the message loop end before the
                // folders are deleted.
                Window.Invoke(new MethodInvoker(Window.Close));
                m_UiThread.Join(30000);
            }
            foreach (var folder in new[] { Vendor, Updates })
            {
                if (Directory.Exists(folder)) Directory.Delete(folder, true);
            }
        }
    }

    /// <summary>
    /// Makes one MainWindowFixture shared by every class marked [Collection("MainWindow")], and
    /// those classes don't run in parallel.
    /// </summary>
    [CollectionDefinition("MainWindow")]
    public class MainWindowCollection : ICollectionFixture<MainWindowFixture>
    {
    }

    [Collection("MainWindow")]
    public class UpdateManagerTests
    {
        private readonly MainWindowFixture m_Fixture;

        public UpdateManagerTests(MainWindowFixture fixture)
        {
            m_Fixture = fixture;
            // Every test starts with no updates on offer.
            if (Directory.Exists(MainWindowFixture.Updates)) Directory.Delete(MainWindowFixture.Updates, true);
        }

        private static Version Installed(string app)
        {
            var path = Path.Combine(MainWindowFixture.Vendor, app, app + ".exe");
            // A missing executable reads as 0.0.0.0.
            return File.Exists(path) ? AssemblyName.GetAssemblyName(path).Version : new Version(0, 0, 0, 0);
        }

        /// <summary>
        /// Puts a build one major version above the installed one into the app's update folder.
        /// </summary>
        private static Version OfferUpdate(string app)
        {
            var next = new Version(Installed(app).Major + 1, 0, 0, 0);
            MainWindowFixture.BuildApp(Path.Combine(MainWindowFixture.Updates, app, app + ".exe"), next);
            return next;
        }

        [Fact]
        public void WindowListsTheConfiguredApplicationsWithTheirInstalledVersions()
        {
            Assert.Equal(new[] { "Installed App 1.0.0.0", "Missing App 0.0.0.0" }, m_Fixture.ListedAtStart);
        }

        [Fact]
        public void ProxySettingsComeFromTheSettings()
        {
            // The controller's own defaults are false and null; the Settings defaults are true.
            using (var app = UpdateableApp.Load("App", "app.exe", Guid.NewGuid(), "updates", "", "None"))
            {
                // All three proxy flags must come out true, and the proxy address must stay unset.
                Assert.True(app.Controller.AutoDetectProxy && app.Controller.ProxyUseDefaultCredentials && app.Controller.BypassProxyOnLocal);
                Assert.Null(app.Controller.ProxyAddress);
            }
        }

        [Fact]
        public void UpdateButtonDownloadsAndAppliesEveryUpdate()
        {
            var installed = OfferUpdate("Installed");
            var missing = OfferUpdate("Missing");

            // The assertions run as soon as the synchronous click returns, so the updates must be
            // applied by then.
            m_Fixture.Ui(() => { ((Button)m_Fixture.Find(m_Fixture.Window, "m_BtnUpdate")).PerformClick(); return 0; });

            Assert.Equal(installed, Installed("Installed"));
            Assert.Equal(missing, Installed("Missing"));
            Assert.Equal(new[] { "Installed App " + installed, "Missing App " + missing }, m_Fixture.Listed());
            // A full bar after every update has downloaded.
            Assert.Equal(100, m_Fixture.Ui(() => ((ProgressBar)m_Fixture.Find(m_Fixture.Window, "m_PrgDownload")).Value));
        }

        [Fact]
        public void NoUpdateFoundLeavesEverythingAsItWas()
        {
            var installed = Installed("Installed");
            // The same version is offered, so nothing newer is found.
            MainWindowFixture.BuildApp(Path.Combine(MainWindowFixture.Updates, "Installed", "Installed.exe"), installed);
            var listed = m_Fixture.Listed();

            // Called directly on the UI thread rather than through the button.
            m_Fixture.Ui(() => { m_Fixture.Window.SingleInstanceStartUpdate(); return 0; });

            Assert.Equal(installed, Installed("Installed"));
            Assert.Equal(listed, m_Fixture.Listed());
            // The bar stays at 0 when nothing is downloaded.
            Assert.Equal(0, m_Fixture.Ui(() => ((ProgressBar)m_Fixture.Find(m_Fixture.Window, "m_PrgDownload")).Value));
        }

        [Fact]
        public void StartUpdateThroughIpcUpdatesInTheRunningWindow()
        {
            var next = OfferUpdate("Installed");
            // Activator.GetObject only builds a remoting proxy; the channel is first used by the
            // StartUpdate call.
            var manager = (ISingleUpdateManager)Activator.GetObject(typeof(ISingleUpdateManager), "ipc://CalvaVexUpdateManager/CalvaVexUpdateManagerSUC");

            manager.StartUpdate();

            // Checked right after StartUpdate returns, so the update must have run in the
            // fixture's window by then.
            Assert.Equal(next, Installed("Installed"));
        }

        [Fact]
        public void SecondInstanceShowsTheRunningWindow()
        {
            // A second Run, with true as its second argument, returns false while the fixture's
            // window is running.
            Assert.False(SingleApplication.Run(new Form1(), true));

            Assert.True(m_Fixture.Ui(() => m_Fixture.Window.WindowState == FormWindowState.Normal && m_Fixture.Window.ShowInTaskbar));
            // Same row count as at start: the second instance changed nothing in the list.
            Assert.Equal(m_Fixture.ListedAtStart.Length, m_Fixture.Listed().Length);
        }
    }

    public class DownloadProgressStateTests
    {
        [Fact]
        public void ProgressAddsEachControllersIncreaseAndStopsAtAHundred()
        {
            var state = new DownloadProgressState { TotalBytesToDownload = 1000 };
            // Without a total the percentage is 0.
            Assert.Equal(0, new DownloadProgressState().PercentDownloaded);
            var first = new UpdateController();
            var second = new UpdateController();

            // The values are running totals per controller, and only the rise is added. First 100
            // then 250 counts 250 of 1000, which is 25%.
            state.AddProgress(first, new DownloadUpdateProgressChangedEventArgs(100));
            state.AddProgress(first, new DownloadUpdateProgressChangedEventArgs(250));
            Assert.Equal(25, state.PercentDownloaded);
            // Second adds 500: 250 + 500 = 750 of 1000, which is 75%.
            state.AddProgress(second, new DownloadUpdateProgressChangedEventArgs(500));
            Assert.Equal(75, state.PercentDownloaded);
            // Second rising to 1500 gives 1750 of 1000, which is capped at 100%.
            state.AddProgress(second, new DownloadUpdateProgressChangedEventArgs(1500));
            Assert.Equal(100, state.PercentDownloaded);

            // Reset forgets the earlier per-controller values, so first reporting 100 counts from
            // zero again: 10%.
            state.Reset();
            state.TotalBytesToDownload = 1000;
            state.AddProgress(first, new DownloadUpdateProgressChangedEventArgs(100));
            Assert.Equal(10, state.PercentDownloaded);
        }
    }
}
