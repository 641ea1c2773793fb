/*
 * Asks for a plane mode, then opens the model line dialog with that mode. Any dialog result other
 * than OK ends the command. Only SELECTABLE_PLANE asks the user to pick a face and passes its
 * plane on. An empty face pick ends the command, and the other modes pass a null plane.
 */
using Bricscad.ApplicationServices;
using Bricscad.Ribbon;
using ELNERIO.Clss;
using TELRINEX.Common.Logs;
using PCViews;
using System.Windows.Forms;
using Teigha.DatabaseServices;
using Teigha.Geometry;

namespace ELNERIO.Command
{
	internal class CreateModelLineProjection : BCADCommand
	{
		protected override void _RunCommand()
		{
			FrmBasePlaneSelection.PlaneMode planeMode;
			using (Views.PlaneSelection planeSelection = new Views.PlaneSelection())
			{
				System.Windows.Forms.DialogResult dialogResult = Bricscad.ApplicationServices.Application.ShowModalDialog(planeSelection);
				if (dialogResult != DialogResult.OK)
				{
					return;
				}
				planeMode = planeSelection.GetSelectedMode();
			}
			Plane planeRegion = null;
			if (planeMode == FrmBasePlaneSelection.PlaneMode.SELECTABLE_PLANE)
			{
				Entity entity = UtilsBricsCAD.PickFace();
				if (entity == null)
				{
					return;
				}
				planeRegion = entity.GetPlane();
			}
			using (Views.ModelLinesCreation modelLinesCreation = new Views.ModelLinesCreation())
			{
				modelLinesCreation.plane = planeRegion;
				modelLinesCreation.PlaneMode = planeMode;
				Bricscad.ApplicationServices.Application.ShowModalDialog(modelLinesCreation);
			}
		}
	}
}
