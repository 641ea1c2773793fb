/*
 * Shows the model line creation dialog modally inside BricsCAD and disposes it when it closes.
 */
using Bricscad.Ribbon;
using PCViews;

namespace ELNERIO.Command
{
	internal class CreateModelLine : BCADCommand
	{
		protected override void _RunCommand()
		{
			using (Views.ModelLinesCreation frmModelLinesCreation = new Views.ModelLinesCreation())
			{
				Bricscad.ApplicationServices.Application.ShowModalDialog(frmModelLinesCreation);
			}
		}
	}
}
