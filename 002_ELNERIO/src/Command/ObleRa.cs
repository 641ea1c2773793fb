/*
 * Shows the ObleRa palette docked on the left, building it only on the first run: a PaletteSet
 * holding an ObleRaBrowser visual is created and stored in App.PCPanel. Later runs find that
 * stored set and only make it visible again, so the browser is created once.
 */
using TELRINEX.Views;
using System.Windows.Forms;
using Bricscad.Windows;
using Bricscad.ApplicationServices;

namespace ELNERIO.Command
{
    class ObleRa : BCADCommand
    {
        protected override void _RunCommand()
        {
                if (App.PCPanel == null)
                {
                    var brBrowser = new ObleRaBrowser();
                    PaletteSet ps = new PaletteSet("ObleRa", ObleRaBrowser.guid);
                    ps.Visible = true;
                    ps.Dock = DockSides.Left;
                    ps.TitleBarLocation = PaletteSetTitleBarLocation.Left;
                    ps.Style = PaletteSetStyles.ShowAutoHideButton | PaletteSetStyles.ShowCloseButton | PaletteSetStyles.Snappable;
                    ps.Text = "ObleRa";

                    // The set is stored before AddVisual because the visual is added through
                    // App.PCPanel, and the stored reference is what sends later runs to the else
                    // branch.
                    App.PCPanel = ps;

                    App.PCPanel.AddVisual("ObleRa", brBrowser);
                }
                else
                {
                    App.PCPanel.Visible = true;
                }
        }
    }
}
