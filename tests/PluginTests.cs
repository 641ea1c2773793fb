/*
 * Checks the plug-in's own commands in a host session: the ribbon built on load, the Options
 * dialog and the files it saves, the About box, the log, the buttons made from LISP files, and the
 * update notice fetched from a local server. Dialog fields are set by sending name=value lines,
 * and an empty line closes the dialog. Saved files are read after Quit, once the host has exited.
 */
using System.Diagnostics;
using System.IO;
using System.Text.RegularExpressions;
using TELRINEX.Common.Clss;
using Xunit;

namespace Tests
{
    /// <summary>
    /// The plug-in's own jobs, run in the host stand-in.
    /// </summary>
    public class PluginTests
    {
        [Fact]
        public void LoadBuildsTheTabWithSixDisabledPanels()
        {
            using (HostSession host = new HostSession().Start())
            {
                string ribbon = host.Send("RIBBON").WaitFor("Panel ObleRa_ABOUT");
                // Panels are the dump's lines indented by two spaces; until activation only the
                // Activate button is enabled.
                Assert.Equal(6, Regex.Matches(ribbon, "  Panel ").Count);
                Assert.Contains("Panel ObleRa_BTNMODES 'Lock/Fix Axes' enabled=False", ribbon);
                Assert.Contains("RibbonButton ObleRa_CONNECT_OBLERA 'Connect' enabled=False", ribbon);
                Assert.Contains("RibbonButton ObleRa_ACTIVATE 'Activate' enabled=True", ribbon);
                Assert.DoesNotContain("(missing)", ribbon);
                // With no interface path in the settings the listener stays off; the Options test
                // sets a path and then finds the listener started.
                Assert.Contains("No interface file is set, the listener is not started", host.Log);
                // With COLORTHEME 0 the Deactivate button uses the dark-mode image; the closing
                // newline checks that nothing follows the image name.
                host.Send("SETVAR COLORTHEME 0", "ObleRa_ACTIVATE");
                Assert.Contains("RibbonButton ObleRa_DEACTIVATE 'Deactivate' enabled=True command=ObleRa_DEACTIVATE image=power_darkMode.png\n", host.Send("RIBBON").WaitFor("Panel ObleRa_ABOUT"));
            }
        }

        [Fact]
        public void OptionsSaveSettingsAndSwitchTheToolsLanguage()
        {
            using (HostSession host = new HostSession().Start())
            {
                host.Send("ObleRa_OPTIONS");
                host.WaitFor("[dialog] FrmSettings 'Options'");
                // Choosing another language shows the restart hint in the dialog; the empty line
                // sent next accepts the dialog.
                host.Send("txtPC4CADPath=" + host.InterfaceFile, "cbLanguage=Deutsch");
                host.WaitFor("lbMessage: Restart the CAD program");
                host.Send("");
                host.WaitFor("[dialog] FrmSettings accepted");
                host.Send("ObleRa_OPTIONS");
                host.WaitFor("txtPC4CADPath: " + host.InterfaceFile);
                host.Send("");
                host.Quit();
                // The chosen language reaches Settings.xml, Statistics.xml and the Load.lsp, which
                // then loads the German tools file.
                SettingInfo settings = Serializer.ReadFile<SettingInfo>(Path.Combine(host.DataFolder, "Settings.xml"));
                Assert.Equal("Deutsch", settings.Language);
                Assert.Equal(host.InterfaceFile, settings.InterfacePath);
                Assert.Contains("/PC_Tools/PC_Tools_DE.lsp", File.ReadAllText(Path.Combine(host.App, "Load.lsp")));
                Assert.Contains("<Languages>Deutsch</Languages>", File.ReadAllText(Path.Combine(host.DataFolder, "Statistics.xml")));
                Assert.Contains("Interface listener started on " + host.InterfaceFile, host.Log);
            }
        }

        [Fact]
        public void AboutShowsNameVersionAndLicence()
        {
            using (HostSession host = new HostSession().Start())
            {
                host.Send("ObleRa_ABOUT");
                string about = host.WaitFor("License: evaluation, time left");
                Assert.Contains("lbName: ObleRa 4Brics", about);
                Assert.Contains("lbVersion: Version 4.2.0", about);
            }
        }

        [Fact]
        public void LogHoldsTheRunsLines()
        {
            using (HostSession host = new HostSession().Start())
            {
                host.Send("ObleRa_VIEWLOG");
                host.Quit();
                // Running in evaluation mode with no licence file is logged as a valid check with
                // the NOT_FOUND_LICENSE state.
                Assert.Contains("License check result: True, NOT_FOUND_LICENSE", host.Log);
            }
        }

        [Fact]
        public void EachLispCommandGetsAButton()
        {
            using (HostSession host = new HostSession())
            {
                Directory.CreateDirectory(Path.Combine(host.App, "LISP"));
                // Of the two defuns, PC_X becomes a button labelled X. The assertion expects the
                // next panel right after that button, so JB_PC_Tools_Load gets no button.
                File.WriteAllText(Path.Combine(host.App, "LISP", "tools.lsp"), "(defun c:PC_X ( / )\n  (princ)\n)\n(defun c:JB_PC_Tools_Load ()\n)\n");
                string ribbon = host.Start().Send("RIBBON").WaitFor("Panel ObleRa_OPTIONS");
                Assert.Contains("Panel ObleRa_LSPCOMMANDS 'LISP Commands' enabled=False\n    RibbonButton PC_X 'X' enabled=False command=PC_X\n  Panel", ribbon);
            }
        }

        [Fact]
        public void NewerPackageIsShown()
        {
            string packages = Path.GetTempFileName();
            File.WriteAllText(packages, "<LSEPackages><Package plugin=\"4Brics\" version=\"4.3.0\" url=\"http://update.telrinex.example/p.zip\">Faster import</Package></LSEPackages>");
            // Runs UpdateServer.exe under mono on port 18931 with a package list offering 4.3.0,
            // which is newer than the 4.2.0 the About box shows.
            Process server = Process.Start(new ProcessStartInfo("mono", "\"" + Path.Combine(System.AppContext.BaseDirectory, "UpdateServer.exe") + "\" 18931 \"" + packages + "\"") { UseShellExecute = false, RedirectStandardOutput = true });
            // Reading the server's first output line makes the test wait until the server is up
            // before the host starts and queries it.
            server.StandardOutput.ReadLine();
            try
            {
                using (HostSession host = new HostSession().Start("http://127.0.0.1:18931", false))
                {
                    host.WaitFor("[dialog] FrmUpdateInfo");
                    host.WaitFor("lbPackages: 4Brics 4.3.0 Faster import");
                    host.Send("");
                    // After the update dialog is closed the host goes on to load ELNERIO.dll.
                    host.WaitFor("Loaded ELNERIO.dll");
                }
            }
            finally
            {
                // Killed in finally so that a failing test leaves no server holding the port.
                server.Kill();
                File.Delete(packages);
            }
        }
    }
}
