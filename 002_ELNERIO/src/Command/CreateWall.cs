namespace ELNERIO.Command
{
	internal class CreateWall : BCADCommand
	{
		protected override void _RunCommand()
		{
			// The dialog is disposed once the modal call returns; walls are queued while it is open.
			using (Views.WallCreation frmWallCreation = new Views.WallCreation())
			{
				Bricscad.ApplicationServices.Application.ShowModalDialog(frmWallCreation);
			}
		}
	}
}
