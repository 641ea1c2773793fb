/*
 * Switches point capture to fix mode. The LockOrFix setter also clears every fixed coordinate, so
 * each flagged axis takes its value from the next pick.
 */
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
    class CONNECT_FIX_MODE : BCADCommand
    {
        protected override void _RunCommand()
        {
            CONNECT_OBLERA.LockOrFix = LockOrFix.Fix;
        }
    }


}
