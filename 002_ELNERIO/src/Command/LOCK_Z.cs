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
    class LOCK_Z : BCADCommand
    {
        /// <summary>
        /// Does nothing yet; the axis-lock flags are set on CONNECT_OBLERA elsewhere.
        /// </summary>
        protected override void _RunCommand()
        {
        }
    }


}
