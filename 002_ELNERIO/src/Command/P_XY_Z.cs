using Bricscad.EditorInput;
using ELNERIO.Clss;
using TELRINEX.Common.Clss;
using TELRINEX.Common.Logs;
using TELRINEX.Common.Interface;
using Bricscad.ApplicationServices;
using Teigha.Geometry;
using Teigha.DatabaseServices;

namespace ELNERIO.Command
{
    class P_XY_Z : BCADCommand
    {
        /// <summary>
        /// Does nothing yet; two-step picking is controlled by the P_XY_Z flag on CONNECT_OBLERA.
        /// </summary>
        protected override void _RunCommand()
        {
        }
    }


}
