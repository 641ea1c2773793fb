/*
 * Declares the CurveUtil class in the CAD namespace; it holds no members.
 */
using Bricscad.ApplicationServices;
using Bricscad.EditorInput;
using TELRINEX.Common.Interface;
using System.Windows.Forms;


namespace ELNERIO.Clss._4CAD
{
    class CurveUtil
    {

    }
}
