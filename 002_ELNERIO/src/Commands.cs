/*
 * Registers the plug-in's typed commands with the host. Each static method carries a CommandMethod
 * attribute that gives the command name, and each call creates a fresh object and does its work
 * through it. ABOUT and OPTIONS open a modal form inside a using block, so the form is disposed on
 * close. Every other method builds a command object and calls its RunCommand. The methods share no
 * state with each other.
 */
using Bricscad.ApplicationServices;
using Bricscad.EditorInput;
using Teigha.Runtime;
using Bricscad.Windows;
using ELNERIO.Command;
using ELNERIO.Views;
using System.Windows.Forms;

namespace ELNERIO
{
    class Commands
    {
        /// <summary>
        /// The string in CommandMethod, not the C# method name, is what the user types at the
        /// prompt.
        /// </summary>
        [CommandMethod("ObleRa_ABOUT")]
        public static void ELNERIO_ABOUT()
        {
            using (FrmAbout frmAbout = new FrmAbout())
            {
                frmAbout.ShowDialog();
               
            }
        }

        [CommandMethod("ObleRa_ACTIVATE")]
        public static void ELNERIO_ACTIVE()
        {
            Active active = new Active();
            active.RunCommand();
        }
        
        [CommandMethod("ObleRa_DEACTIVATE")]
        public static void ELNERIO_DEACTIVE()
        {
            ELNERIO.Command.DeActive deactive = new Command.DeActive();
            deactive.RunCommand();
        }

        [CommandMethod("ObleRa_OPTIONS")]
        public static void ELNERIO_OPTIONS()
        {
            using (FrmSettings frmSettings = new FrmSettings())
            {
                frmSettings.ShowDialog();
            }
        }
        
        /// <summary>
        /// UsePickSet lets the command read objects selected before it was started. Redraw keeps
        /// that pick set and its grips from being cleared when they are retrieved. Session runs the
        /// command in the application context instead of inside a single document.
        /// </summary>
        [CommandMethod("ObleRa_TRANSFER", CommandFlags.UsePickSet | CommandFlags.Redraw | CommandFlags.Session)]
        public static void ELNERIO_OBLERA()
        {
            ObleRa cmdObleRa = new Command.ObleRa();
            cmdObleRa.RunCommand();
        }
        
        [CommandMethod("ObleRa_CONNECT_OBLERA")]
        public static void ELNERIO_CONNECT_OBLERA()
        {
            CONNECT_OBLERA cmdConnect = new Command.CONNECT_OBLERA();
            cmdConnect.RunCommand();
        }

        /// <summary>
        /// LOCK_X, LOCK_Y and LOCK_Z follow one pattern, with one command class per axis. Another
        /// command of this kind needs its own class plus a method shaped like these.
        /// </summary>
        [CommandMethod("ObleRa_LOCK_X")]
        public static void ELNERIO_LOCK_X()
        {
            LOCK_X cmdLockX = new Command.LOCK_X();
            cmdLockX.RunCommand();
        }

        [CommandMethod("ObleRa_LOCK_Y")]
        public static void ELNERIO_LOCK_Y()
        {
            LOCK_Y cmdLockY = new Command.LOCK_Y();
            cmdLockY.RunCommand();
        }

        [CommandMethod("ObleRa_LOCK_Z")]
        public static void ELNERIO_LOCK_Z()
        {
            LOCK_Z cmdLockZ = new Command.LOCK_Z();
            cmdLockZ.RunCommand();
        }

        [CommandMethod("ObleRa_SET_Z")]
        public static void ELNERIO_SET_Z()
        {
            SET_Z cmdSetZ = new Command.SET_Z();
            cmdSetZ.RunCommand();
        }

        [CommandMethod("ObleRa_P2D")]
        public static void ELNERIO_P2D()
        {
            P2D cmdP2D = new Command.P2D();
            cmdP2D.RunCommand();
        }

        [CommandMethod("ObleRa_P_XY_Z")]
        public static void ELNERIO_P_XY_Z()
        {
            P_XY_Z cmdP_XY_Z = new Command.P_XY_Z();
            cmdP_XY_Z.RunCommand();
        }

        /// <summary>
        /// The registered name ObleRa_LOCK_MODE differs from the method name
        /// ELNERIO_CONNECT_LOCK_MODE. To change what users type, edit the attribute string, not the
        /// method name.
        /// </summary>
        [CommandMethod("ObleRa_LOCK_MODE")]
        public static void ELNERIO_CONNECT_LOCK_MODE()
        {
            CONNECT_LOCK_MODE cmdLockMode = new Command.CONNECT_LOCK_MODE();
            cmdLockMode.RunCommand();
        }

        [CommandMethod("ObleRa_FIX_MODE")]
        public static void ELNERIO_CONNECT_FIX_MODE()
        {
            CONNECT_FIX_MODE cmdFixMode = new Command.CONNECT_FIX_MODE();
            cmdFixMode.RunCommand();
        }

        [CommandMethod("ObleRa_CONNECT_MARKER")]
        public static void ELNERIO_CONNECTMARKER()
        {
            ConnectMarker connectMarker = new Command.ConnectMarker();
            connectMarker.RunCommand();
        }
        
        /// <summary>
        /// Like CREATE_WALL, this command is flagged Modal. CREATE_MODELLINE_PROJECTION below has
        /// no flags.
        /// </summary>
        [CommandMethod("ObleRa_CREATE_MARKER", CommandFlags.Modal)]
        public static void ELNERIO_CREATEMARKER()
        {
            CreateMarker createMarker = new Command.CreateMarker();
            createMarker.RunCommand();
        }

        /// <summary>
        /// ModelLinesCreation.SetLineType sends this exact command name after _LT, so renaming the
        /// string here breaks that restart of the command.
        /// </summary>
        [CommandMethod("ObleRa_CREATE_MODELLINE", CommandFlags.Modal)]
        public static void ELNERIO_CREATEMODELLINE()
        {
            CreateModelLine createModelLine = new Command.CreateModelLine();
            createModelLine.RunCommand();
        }

        [CommandMethod("ObleRa_CREATE_MODELLINE_PROJECTION")]
        public static void ELNERIO_CREATEMODELLINEPROJECTION()
        {
            CreateModelLineProjection createModelLineProjection = new Command.CreateModelLineProjection();
            createModelLineProjection.RunCommand();
        }

        /// <summary>
        /// Modal keeps wall creation from running while another command is active.
        /// </summary>
        [CommandMethod("ObleRa_CREATE_WALL", CommandFlags.Modal)]
        public static void ELNERIO_CREATEWALL()
        {
            CreateWall createWall = new Command.CreateWall();
            createWall.RunCommand();
        }

        [CommandMethod("ObleRa_ADD_TEXT")]
        public static void ELNERIO_ADD_TEXT()
        {
            AddText addText = new Command.AddText();
            addText.RunCommand();
        }

        /// <summary>
        /// This command has no flags, so it runs in the active document's context like most
        /// commands here.
        /// </summary>
        [CommandMethod("ObleRa_VIEWLOG")]
        public static void ELNERIO_VIEWLOG()
        {
            ViewLog viewLog = new Command.ViewLog();
            viewLog.RunCommand();
        }

    }
}
