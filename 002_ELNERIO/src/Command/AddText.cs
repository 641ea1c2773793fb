/*
 * Starts the command-line form of MTEXT; the trailing space submits it. While it runs,
 * CONNECT_OBLERA feeds picked Z values into its prompts.
 */
using Bricscad.EditorInput;
using ELNERIO.Clss;
using TELRINEX.Common.Clss;
using TELRINEX.Common.Logs;
using TELRINEX.Common.Interface;
using Teigha.DatabaseServices;
using System.Windows;
using ELNERIO.Views;
using ELNERIO.Command;

namespace ELNERIO.Command
{
    class AddText : BCADCommand
    {
        protected override void _RunCommand()
        {
            BCADCommandUtil.SendCommand("-mtext ", "");
        }
    }


}
