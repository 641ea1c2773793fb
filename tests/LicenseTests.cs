/*
 * Tests the licence handling through host sessions: most tests start a host with its own data
 * folder, send ribbon and plug-in commands as text, and wait for the alerts and ribbon lines it
 * prints. Licence and time files are written before the host starts. The countdown test quits and
 * restarts the host to check what was saved. The last test calls the validator in the test
 * process, with no host.
 */
using System;
using System.IO;
using System.Threading;
using TELRINEX;
using TELRINEX.Common.Clss;
using Xunit;

namespace Tests
{
    public class LicenseTests
    {
        private const string GARVITOR_FILE = "/usr/share/GarviTor Ltd/GarviTorDraw/geoslamdraw.lic";

        [Fact]
        public void FreshProfileActivatesInEvaluationModeAndEnablesTheRibbon()
        {
            using (HostSession host = new HostSession().Start())
            {
                // On a fresh data folder Activate is enabled; the RIBBON dump is read up to the
                // About panel line.
                Assert.Contains("RibbonButton ObleRa_ACTIVATE 'Activate' enabled=True", host.Send("RIBBON").WaitFor("Panel ObleRa_ABOUT"));
                host.Send("ObleRa_ACTIVATE");
                host.WaitFor("[alert] No license file was found! You are running on Evaluation Mode!");
                string ribbon = host.Send("RIBBON").WaitFor("Panel ObleRa_ABOUT");
                Assert.Contains("RibbonButton ObleRa_DEACTIVATE 'Deactivate' enabled=True", ribbon);
                Assert.Contains("Panel ObleRa_OPTIONS 'Options' enabled=True", ribbon);
            }
        }

        [Fact]
        public void ExpiredEvaluationRefusesActivationAndCommands()
        {
            using (HostSession host = new HostSession())
            {
                // The time file is written before Start so that the host finds it on load; its pe
                // entry holds the encoded value 0, meaning no evaluation time is left.
                File.WriteAllLines(Path.Combine(host.DataFolder, ".4Bricstime"), new[] { "appversion: " + LicenseUtil.encodeString("4.2") + ",", "licversion: " + LicenseUtil.encodeString("2") + ",", "pe: " + LicenseUtil.encodeString("0") });
                host.Start().Send("ObleRa_ACTIVATE");
                host.WaitFor("[alert] No license file was found! You also have no time left on Evaluation Mode!");
                Assert.Contains("RibbonButton ObleRa_ACTIVATE 'Activate'", host.Send("RIBBON").WaitFor("Panel ObleRa_ABOUT"));
                host.Send("ObleRa_CONNECT_OBLERA");
                host.WaitFor("ObleRa License is not valid");
            }
        }

        [Fact]
        public void UnsignedGarviTorLicenceIsRefusedWithoutEvaluationFallback()
        {
            Directory.CreateDirectory(Path.GetDirectoryName(GARVITOR_FILE));
            // The licence names the app, carries this machine's hardware ID and is valid to 2099,
            // yet has no valid signature; the test expects it to be refused, with no fallback to
            // evaluation mode as on a fresh profile.
            File.WriteAllText(GARVITOR_FILE, "<?xml version=\"1.0\" encoding=\"utf-8\"?>\n<LicTrust>\n  <version>3.2.0</version>\n"
                + "  <License active=\"true\" signc14n=\"AAAA\" encryption=\"none\"><App>GarviTorDraw</App><AppVersion>4.0</AppVersion><LicenseType>FLOATING</LicenseType>"
                + "<CpuHash>" + HardwareUtil.GetUniqueID() + "</CpuHash><DongleHash /><SerialNumber>1</SerialNumber><Customer>c</Customer><CompanyName>c</CompanyName>"
                + "<PluginID>B</PluginID><Date>2026-01-01</Date><ValidFrom>2026-01-01</ValidFrom><ValidTo>2099-01-01</ValidTo>\n    </License>\n</LicTrust>\n");
            try
            {
                using (HostSession host = new HostSession().Start())
                {
                    host.Send("ObleRa_ACTIVATE");
                    host.WaitFor("[alert] The license file is not valid for this version of the 4BricsCAD - Plugin.");
                    host.Send("ObleRa_CONNECT_OBLERA");
                    host.WaitFor("ObleRa License is not valid");
                }
            }
            finally
            {
                File.Delete(GARVITOR_FILE);
            }
        }

        [Fact]
        public void CountdownSavesTheTimeLeftWhichTheNextStartReadsBack()
        {
            using (HostSession host = new HostSession().Start())
            {
                // Sleeps eleven seconds so that ten seconds of evaluation time have been counted
                // down before Quit saves them.
                Thread.Sleep(11000);
                host.Quit();
                string saved = File.ReadAllText(Path.Combine(host.DataFolder, ".4Bricstime"));
                string pe = saved.Substring(saved.IndexOf("pe:") + 3).Trim();
                // 89990 seconds as days:hours:minutes:seconds is 1*86400 + 0*3600 + 59*60 + 50,
                // which is the 01:00:59:50 the About box shows after the restart.
                Assert.Equal("89990", LicenseUtil.decodeString(pe));
                Assert.Contains(pe, File.ReadAllText(Path.Combine(host.Home, ".mono/registry/CurrentUser/software/telrinex/oblera4brics/values.xml")));
                // The same encoded value is also kept in the Mono registry under the session's
                // home, and with the data file gone the next start can only read the time from
                // there.
                File.Delete(Path.Combine(host.DataFolder, ".4Bricstime"));
                host.Start().Send("ObleRa_ABOUT");
                host.WaitFor("License: evaluation, time left 01:00:59:50");
            }
        }

        [Fact]
        public void DeactivationMakesTheLicenceInvalidAndTellsTheListeners()
        {
            // Stays null until the event fires, so the final Assert.False also fails if no event
            // came.
            bool? raised = null;
            EventHandler<bool> handler = (sender, valid) => raised = valid;
            LicenseValidator.OnLicenseValidityChanged += handler;
            try
            {
                Assert.True(LicenseValidator.DeActive());
            }
            finally
            {
                // The event is static, so the handler is removed even when DeActive throws, and it
                // cannot fire during later tests.
                LicenseValidator.OnLicenseValidityChanged -= handler;
            }
            Assert.False(LicenseValidator.IsValid);
            Assert.False(raised);
        }
    }
}
