/*
 * Opens an FrmAbout form as a modal BricsCAD dialog each time the command runs, and
 * CommandShouldBeRun returning true puts no gate in front of it.
 */
using ELNERIO.Views;
using BricscadApp = Bricscad.ApplicationServices.Application;


namespace ELNERIO.Command
{
    class ABOUT : BCADCommand
    {
        protected override void _RunCommand()
        {
            FrmAbout formAbout = new FrmAbout();
            BricscadApp.ShowModalDialog(formAbout);
        }

        protected override bool CommandShouldBeRun()
        {
            return true;
        }
    }
}
