using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using TELRINEX.Common.Clss;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    /// <summary>
    /// The plug-in installed in a fresh folder and started in the host stand-in with a fresh
    /// profile (home folder, application data and registry), driven line by line.
    /// </summary>
    internal sealed class HostSession : IDisposable
    {
        public readonly string Home;
        public readonly string App;
        public readonly string InterfaceFile;
        private readonly StringBuilder output = new StringBuilder();
        private Process process;
        private int seen;
        private int picks;

        public HostSession()
        {
            string root = Path.Combine(Path.GetTempPath(), "elnerio-" + Guid.NewGuid().ToString("N"));
            Home = Path.Combine(root, "home");
            App = Path.Combine(root, "app");
            InterfaceFile = Path.Combine(root, "viewer.lse");
            Directory.CreateDirectory(DataFolder);
            string bin = AppContext.BaseDirectory.TrimEnd('/') + "/";
            foreach (string file in new[] { "ELNERIO.dll", "Common.dll", "CadHost.exe", "Load.lsp", "de/ELNERIO.resources.dll", "zh/ELNERIO.resources.dll" }
                .Concat(new[] { "PC_Tools", "Resources" }.SelectMany(d => Directory.GetFiles(Path.Combine(bin, d), "*", SearchOption.AllDirectories).Select(f => f.Substring(bin.Length)))))
            {
                string target = Path.Combine(App, file);
                Directory.CreateDirectory(Path.GetDirectoryName(target));
                File.Copy(Path.Combine(bin, file), target);
            }
        }

        public string DataFolder => Path.Combine(Home, ".config", "TELRINEX");

        public void WriteSettings(SettingInfo settings)
        {
            Serializer.WriteFile(Path.Combine(DataFolder, "Settings.xml"), settings);
        }

        /// <summary>
        /// Starts the host with the plug-in, and with the browser stand-in when asked.
        /// </summary>
        public HostSession Start(string proxy = null, bool waitForLoad = true, bool browser = false)
        {
            string arguments = "\"" + Path.Combine(App, "CadHost.exe") + "\" \"" + Path.Combine(App, "ELNERIO.dll") + "\"";
            if (browser)
            {
                foreach (string file in Directory.GetFiles(AppContext.BaseDirectory, "*.dll").Where(f => Path.GetFileName(f).StartsWith("xunit") || Path.GetFileName(f) == "Tests.dll"))
                    File.Copy(file, Path.Combine(App, Path.GetFileName(file)), true);
                arguments += " \"" + Path.Combine(App, "Tests.dll") + "\"";
            }
            ProcessStartInfo start = new ProcessStartInfo("mono", arguments)
            {
                UseShellExecute = false,
                RedirectStandardInput = true,
                RedirectStandardOutput = true,
                RedirectStandardError = true,
                StandardOutputEncoding = Encoding.UTF8
            };
            start.EnvironmentVariables["HOME"] = Home;
            start.EnvironmentVariables.Remove("XDG_CONFIG_HOME");
            start.EnvironmentVariables["MONO_IOMAP"] = "all";
            start.EnvironmentVariables.Remove("http_proxy");
            if (proxy != null) start.EnvironmentVariables["http_proxy"] = proxy;
            process = Process.Start(start);
            foreach (StreamReader reader in new[] { process.StandardOutput, process.StandardError })
            {
                new Thread(() =>
                {
                    char[] buffer = new char[4096];
                    int read;
                    while ((read = reader.Read(buffer, 0, buffer.Length)) > 0)
                    {
                        lock (output) output.Append(buffer, 0, read);
                    }
                }) { IsBackground = true }.Start();
            }
            if (waitForLoad) WaitFor(browser ? "Loaded Tests.dll" : "Loaded ELNERIO.dll");
            return this;
        }

        public HostSession Send(params string[] lines)
        {
            foreach (string line in lines) process.StandardInput.WriteLine(line);
            process.StandardInput.Flush();
            return this;
        }

        /// <summary>
        /// Waits until the host has handled the lines sent so far.
        /// </summary>
        public void Sync()
        {
            Send("RIBBON").WaitFor("Panel ObleRa_ABOUT");
        }

        /// <summary>
        /// Waits until the output after the last match holds the text, and returns that output.
        /// </summary>
        public string WaitFor(string text, int seconds = 30)
        {
            DateTime end = DateTime.Now.AddSeconds(seconds);
            while (true)
            {
                lock (output)
                {
                    string all = output.ToString();
                    int at = all.IndexOf(text, seen, StringComparison.Ordinal);
                    if (at >= 0)
                    {
                        string part = all.Substring(seen, at + text.Length - seen);
                        seen = at + text.Length;
                        return part;
                    }
                    if (DateTime.Now > end || process.HasExited) throw new Xunit.Sdk.XunitException("No '" + text + "' in:\n" + all.Substring(seen));
                }
                Thread.Sleep(50);
            }
        }

        /// <summary>
        /// Writes a picked point (metres) to the interface file, as the viewer does.
        /// </summary>
        public void Pick(string xyz, string origin = "0 0 0")
        {
            Write("<Element type=\"point\" uuid=\"pick" + ++picks + "\"><Geometry><Origin3d>" + origin + "</Origin3d><Point3d>" + xyz + "</Point3d></Geometry></Element>");
        }

        /// <summary>
        /// Writes one message and gives the listener time to read it before the next, as a
        /// viewer that waits for its user does.
        /// </summary>
        public void Write(string elements, string version = "3.4")
        {
            File.WriteAllText(InterfaceFile, "<LSE version=\"" + version + "\">" + elements + "</LSE>");
            Thread.Sleep(700);
        }

        /// <summary>
        /// Ends the input, which ends the session, and returns the output not yet matched.
        /// </summary>
        public string Quit()
        {
            process.StandardInput.Close();
            if (!process.WaitForExit(30000)) process.Kill();
            process.WaitForExit();
            Thread.Sleep(200);
            lock (output) return output.ToString().Substring(seen);
        }

        public string Log => File.ReadAllText(Path.Combine(DataFolder, "ObleRa4Brics.log"));

        /// <summary>
        /// Waits until the log holds the text the given number of times.
        /// </summary>
        public void WaitForLog(string text, int times = 1)
        {
            for (int i = 0; i < 400 && Regex.Matches(File.Exists(Path.Combine(DataFolder, "ObleRa4Brics.log")) ? Log : "", Regex.Escape(text)).Count < times; i++) Thread.Sleep(50);
            Assert.Equal(times, Regex.Matches(Log, Regex.Escape(text)).Count);
        }

        /// <summary>
        /// A session connected to the viewer through the interface file, with the ribbon enabled.
        /// </summary>
        public static HostSession Connected()
        {
            HostSession host = new HostSession();
            host.WriteSettings(new SettingInfo { InterfacePath = host.InterfaceFile });
            host.Start().Send("ObleRa_ACTIVATE", "ObleRa_CONNECT_OBLERA");
            host.WaitFor("Oblera Connected");
            return host;
        }

        public void Dispose()
        {
            if (process != null && !process.HasExited) process.Kill();
            try
            {
                Directory.Delete(Path.GetDirectoryName(Home), true);
            }
            catch (IOException)
            {
            }
        }
    }
}
