/*
 * Runs the Common library's settings, interface listener and update check inside the test process.
 * xUnit creates a new instance for each test, and each instance gets its own temporary folder as
 * XDG_CONFIG_HOME, which the constructor creates and Dispose removes. The listener test writes
 * whole LSE messages into the interface file named in the written settings. It then collects what
 * the static OnPointPicked and OnNewElement events deliver, polling with Until. The update test
 * starts UpdateServer.exe under mono on a free loopback port, points the process-wide default web
 * proxy at it, and records whether OnNewVersion is raised during Check4Update.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using TELRINEX.Common.Clss;
using TELRINEX.Common.Clss.Packages;
using TELRINEX.Common.Interface;
using Xunit;

namespace Tests
{
    /// <summary>
    /// The Common library in this process, with the application data in a fresh folder.
    /// </summary>
    public class CommonTests : IDisposable
    {
        private readonly string folder = Path.Combine(Path.GetTempPath(), "elnerio-" + Guid.NewGuid().ToString("N"));

        public CommonTests()
        {
            Directory.CreateDirectory(folder);
            // The variable is process-wide; the assembly attribute in HostSession.cs turns off
            // parallel tests, so no two tests set it at once.
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", folder);
        }

        public void Dispose()
        {
            // Cleared before the folder goes, so nothing run later in this process is handed the
            // path of a removed folder.
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", null);
            Directory.Delete(folder, true);
        }

        [Fact]
        public void SettingsAreReadBackAndMissingSettingsReadAsNull()
        {
            // The fresh folder holds no settings file yet, and the test expects null rather than
            // defaults or an exception.
            Assert.Null(TELRINEXSettings.ReadSettings());
            TELRINEXSettings.WriteSettings(new SettingInfo { Language = "Deutsch", InterfacePath = "/data/viewer.lse", PlaySound = false, ImportAsDwg = false });
            SettingInfo read = TELRINEXSettings.ReadSettings();
            Assert.Equal("Deutsch", read.Language);
            Assert.Equal("/data/viewer.lse", read.InterfacePath);
            Assert.False(read.PlaySound);
            Assert.False(read.ImportAsDwg);
            // BuildUCSOption is never set above, so reading back true checks that its default
            // survives the write and the read.
            Assert.True(read.BuildUCSOption);
        }

        [Fact]
        public void ListenerRaisesEachChangeOnceByElementType()
        {
            string file = Path.Combine(folder, "viewer.lse");
            TELRINEXSettings.WriteSettings(new SettingInfo { InterfacePath = file });
            List<string> picks = new List<string>();
            List<LSEElement> elements = new List<LSEElement>();
            // The lists are locked because the listener may raise its events from a thread other
            // than the test's.
            Action<string, LSEElement> onPick = (point, element) => { lock (picks) picks.Add(point + "|" + element.uuid); };
            Action<LSEElement> onElement = element => { lock (elements) elements.Add(element); };
            InterfaceListener.OnPointPicked += onPick;
            InterfaceListener.OnNewElement += onElement;
            try
            {
                InterfaceListener.Start();
                // A cut-off document comes first; the single pick asserted below shows that it
                // raised nothing.
                File.WriteAllText(file, "<LSE version=\"3.4\"><Element type=");
                Thread.Sleep(700);
                File.WriteAllText(file, "<LSE version=\"3.4\"><Element type=\"point\" uuid=\"p1\"><Geometry><Point3d>1.5 2 0.75</Point3d></Geometry></Element></LSE>");
                Until(() => picks.Count > 0);
                // A further second lets a second raise of the same pick land in picks before the
                // check.
                Thread.Sleep(1000);
                Assert.Equal(new[] { "1.5 2 0.75|p1" }, picks);
                // The version attribute is read as a decimal, "3.4" giving 3.4m, and the next
                // message with "3.3" replaces it.
                Assert.Equal(3.4m, InterfaceListener.LSE_VERSION);
                File.WriteAllText(file, "<LSE version=\"3.3\"><Element type=\"section\" uuid=\"s1\" name=\"Section1\"><Process><FilePath>/data/s1.lse</FilePath></Process></Element></LSE>");
                Until(() => elements.Count > 0);
                Assert.Equal("/data/s1.lse", elements[0].Process.FilePath.Value);
                Assert.Equal(3.3m, InterfaceListener.LSE_VERSION);
                // The section went to OnNewElement alone; the pick list still holds only the first
                // point.
                Assert.Single(picks);
            }
            finally
            {
                // Inside finally, so a failed assertion still stops the listener and takes the
                // handlers off the static events before the next test.
                InterfaceListener.Stop(true);
                InterfaceListener.OnPointPicked -= onPick;
                InterfaceListener.OnNewElement -= onElement;
            }
        }

        [Fact]
        public void UpdateCheckTellsOfANewerVersionOnly()
        {
            // Both results together need the checked plug-in version to be at least 4.2.0 and
            // below 4.3.0. With null no server runs, so the check must return without raising or
            // throwing when the proxy refuses.
            Assert.True(NewVersionSeen("4.3.0"));
            Assert.False(NewVersionSeen("4.2.0"));
            Assert.False(NewVersionSeen(null));
        }

        /// <summary>
        /// Runs the update check through the update server stand-in serving a package of the
        /// version; without a version the proxy is a closed port.
        /// </summary>
        private bool NewVersionSeen(string version)
        {
            // Port 0 lets the system pick a free loopback port. The probe is stopped at once, so
            // the port is left for the update server, or stays closed when version is null.
            TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            Process server = null;
            if (version != null)
            {
                string packages = Path.Combine(folder, "packages.xml");
                File.WriteAllText(packages, "<LSEPackages><Package plugin=\"4Brics\" version=\"" + version + "\" url=\"http://update.telrinex.example/p.zip\">notes</Package></LSEPackages>");
                server = Process.Start(new ProcessStartInfo("mono", "\"" + Path.Combine(AppContext.BaseDirectory, "UpdateServer.exe") + "\" " + port + " \"" + packages + "\"") { UseShellExecute = false, RedirectStandardOutput = true });
                // Blocks until the server prints its start line, which it does after
                // listener.Start, so the check cannot connect before the server listens.
                server.StandardOutput.ReadLine();
            }
            IWebProxy proxy = WebRequest.DefaultWebProxy;
            bool seen = false;
            // seen stays false unless OnNewVersion is raised, and becomes true only if the first
            // package carries the served version.
            Action<LSEPackages> handler = packages => seen = packages.Package[0].version == version;
            UpdateChecker.OnNewVersion += handler;
            try
            {
                WebRequest.DefaultWebProxy = new WebProxy("http://127.0.0.1:" + port);
                // seen is read right after this call, so the test needs Check4Update to raise
                // OnNewVersion before it returns.
                UpdateChecker.Check4Update("4Brics");
            }
            finally
            {
                UpdateChecker.OnNewVersion -= handler;
                WebRequest.DefaultWebProxy = proxy;
                // Kill is needed because the update server loops on AcceptTcpClient without end.
                server?.Kill();
            }
            return seen;
        }

        private static void Until(Func<bool> condition)
        {
            // Polls up to 200 times at 50 ms, about 10 seconds, and returns quietly on time-out,
            // leaving the failure to the next assertion.
            for (int i = 0; i < 200 && !condition(); i++) Thread.Sleep(50);
        }
    }
}
