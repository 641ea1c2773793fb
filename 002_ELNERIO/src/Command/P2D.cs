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
    class P2D : BCADCommand
    {
        /// <summary>
        /// Does nothing yet; 2D output is controlled by the Is_2D flag on CONNECT_OBLERA.
        /// </summary>
        protected override void _RunCommand()
        {
        }
    }


}
