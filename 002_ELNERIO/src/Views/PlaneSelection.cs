/*
 * Exposes the shared plane selection form, unchanged, in this plug-in's namespace.
 */
using PCViews;

namespace ELNERIO.Views
{
    public class PlaneSelection : FrmBasePlaneSelection
    {
    }
}
