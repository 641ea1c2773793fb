/*
 * Hooks the plug-in into the CAD host. Initialize runs once at load: it wires the license, update
 * and document events, creates the ribbon buttons and starts the interface listener. Terminate
 * stops the listener and undoes the license wiring. Whether the buttons are enabled follows
 * license validity, and a new-version event opens a modal update dialog.
 */
using Bricscad.ApplicationServices;
using Bricscad.EditorInput;
using Bricscad.Ribbon;
using Teigha.Runtime;
using Bricscad.Windows;
using TELRINEX;
using TELRINEX.Common.Clss;
using TELRINEX.Common.Clss.Packages;
using PCViews;

namespace ELNERIO
{
    public class App : IExtensionApplication
    {
        internal static PaletteSet PCPanel;

        public void Initialize()
        {
            // The ribbon palette set is created here when it is missing, so that it exists before
            // Buttons.CreateButtons runs.
            if (RibbonServices.RibbonPaletteSet == null)
                RibbonServices.CreateRibbonPaletteSet();
            
            PluginInfo.plugin = "4Brics";
            LicenseInfo.plugin = PluginInfo.getPluginLicenseLetter();
            TELRINEX.Common.Logs.Log.LOG_FILE_NAME = PluginInfo.getLOG_FILE_NAME();
            Application.DocumentManager.DocumentCreated += DocumentManager_DocumentCreated;
            Buttons.CreateButtons();

            LicenseValidator.OnLicenseValidityChanged += LicenseValidator_OnLicenseValidityChanged;
            LicenseValidator.Valid(false);

            UpdateChecker.OnNewVersion += UpdateChecker_OnNewVersion;
            UpdateChecker.Check4Update(PluginInfo.plugin);

            TELRINEX.Common.Interface.InterfaceListener.Start();

            // Buttons are left disabled at the end of Initialize.
            // LicenseValidator_OnLicenseValidityChanged is the only shown code that later passes a
            // validity value to EnableButtons.
            Buttons.EnableButtons(false);
        }

        private void DocumentManager_DocumentCreated(object sender, DocumentCollectionEventArgs e)
        {
        }

        void LicenseValidator_OnLicenseValidityChanged(object sender, bool isValid)
        {
            Buttons.EnableButtons(isValid);
        }

        private void UpdateChecker_OnNewVersion(LSEPackages packages)
        {
            // The using block disposes the form once ShowDialog returns, so each new-version event
            // gets a fresh dialog.
            using (FrmUpdateInfo frmNewVersion = new FrmUpdateInfo())
            {
                frmNewVersion.BringToFront();
                frmNewVersion.lSEPackages = packages;
                frmNewVersion.ShowDialog();
            }
        }

        public void Terminate()
        {
            TELRINEX.Common.Interface.InterfaceListener.Stop(true);
            LicenseValidator.OnLicenseValidityChanged -= LicenseValidator_OnLicenseValidityChanged;
            LicenseValidator.DeActive();
        }
    }
}
