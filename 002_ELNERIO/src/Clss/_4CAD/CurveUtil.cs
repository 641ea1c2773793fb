using Bricscad.ApplicationServices;
using Bricscad.EditorInput;
using TELRINEX.Common.Enums;
using TELRINEX.Common.Interface;
using System.Windows.Forms;
using Teigha.BoundaryRepresentation;


namespace ELNERIO.Clss._4CAD
{
    /// <summary>
    /// Holds no members.
    /// </summary>
    class CurveUtil
    {

    }
}
