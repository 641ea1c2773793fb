/*
 * Builds a fixed About dialog in its constructor from the licence validator's state, the plug-in
 * name and the version lookup for that name; nothing is refreshed after construction.
 */
using System.Drawing;
using System.Windows.Forms;
using PCViews;
using TELRINEX;
using TELRINEX.Common.Clss;
using TELRINEX.Common.Version;

namespace ELNERIO.Views
{
    /// <summary>
    /// The plug-in's name, version and licence state, with the evaluation time left in evaluation
    /// mode.
    /// </summary>
    public class FrmAbout : FrmBase
    {
        public FrmAbout()
        {
            Text = PCResources.Resx.GetString("RIBBON_NAME_ABOUT");
            ClientSize = new Size(320, 130);
            string licence = LicenseValidator.IsValid ? "valid" : "not valid";
            // A valid licence whose ErrorCode is NOT_FOUND_LICENSE is shown as evaluation with the
            // time left from LicenseInfo. Any other valid state shows "valid", and an invalid one
            // "not valid".
            if (LicenseValidator.IsValid && LicenseValidator.ErrorCode == ErrorCode.NOT_FOUND_LICENSE)
            {
                licence = "evaluation, time left " + new LicenseInfo().GetTrialTimeLeft();
            }
            Controls.Add(new Label { Name = "lbName", Text = "ObleRa " + PluginInfo.plugin, Location = new Point(12, 12), AutoSize = true });
            Controls.Add(new Label { Name = "lbVersion", Text = "Version " + VersionInfo.GetVersion(PluginInfo.plugin), Location = new Point(12, 36), AutoSize = true });
            Controls.Add(new Label { Name = "lbLicense", Text = "License: " + licence, Location = new Point(12, 60), AutoSize = true });
            Button btnOK = new Button { Name = "btnOK", Text = "OK", Location = new Point(233, 95), DialogResult = DialogResult.OK };
            Controls.Add(btnOK);
            AcceptButton = btnOK;
        }
    }
}
