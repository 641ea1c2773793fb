/*
 * Switches point capture to lock mode, where each axis flagged on CONNECT_OBLERA is forced to
 * zero. The setter also clears any fixed coordinates.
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
    class CONNECT_LOCK_MODE : BCADCommand
    {
        protected override void _RunCommand()
        {
            CONNECT_OBLERA.LockOrFix = LockOrFix.Lock;
        }
    }


}
