/*
 * Runs LicenseValidator.Active and reports the result in BricsCAD alert dialogs, picking the
 * message from LicenseValidator.ErrorCode, which is read only after Active has returned.
 */
using TELRINEX;
using BricscadApp = Bricscad.ApplicationServices.Application;

namespace ELNERIO.Command
{
    class Active : BCADCommand
    {
        protected override void _RunCommand()
        {
            bool isOk = LicenseValidator.Active();

            // On failure, BAD_LICENSE and EVALUATION_EXPIRED each get their own text, and every
            // other error code falls through to the online verification message.
            if (!isOk)
            {
                if(LicenseValidator.ErrorCode == ErrorCode.BAD_LICENSE)
                {
                    BricscadApp.ShowAlertDialog("The license file is not valid for this version of the 4BricsCAD - Plugin.\nPlease contact our support.");
                }
                else if(LicenseValidator.ErrorCode == ErrorCode.EVALUATION_EXPIRED)
                {
                    BricscadApp.ShowAlertDialog("No license file was found! You also have no time left on Evaluation Mode!\nLicense activation failed.");
                }
                else
                {
                    BricscadApp.ShowAlertDialog("Verification of the online license failed. \nYour license may currently be in use or you don't have an internet connection to verify the license.");
                }            
            }
            else
            {
                // A successful activation can still carry NOT_FOUND_LICENSE, which is reported as
                // evaluation mode; any other code after success shows nothing.
                if (LicenseValidator.ErrorCode == ErrorCode.NOT_FOUND_LICENSE)
                {
                    BricscadApp.ShowAlertDialog("No license file was found! You are running on Evaluation Mode!");
                }
            }
        }

        protected override bool CommandShouldBeRun()
        {
            return true;
        }
    }
}
