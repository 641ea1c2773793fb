/*
 * Shows the marker creation dialog modally inside BricsCAD and disposes it when it closes.
 */
using Bricscad.Ribbon;
using PCViews;

namespace ELNERIO.Command
{
	internal class CreateMarker : BCADCommand
	{
		protected override void _RunCommand()
		{
			using (Views.MarkerCreation frmMarkerCreation = new Views.MarkerCreation())
			{
				Bricscad.ApplicationServices.Application.ShowModalDialog(frmMarkerCreation);
			}
		}
	}
}
