/*
 * Base for the plugin's commands. RunCommand runs the subclass's _RunCommand only when
 * CommandShouldBeRun allows it, by default when TELRINEX.LicenseValidator.IsValid holds; otherwise
 * it prints a license message.
 */
using Bricscad.ApplicationServices;
using Bricscad.Ribbon;
using TELRINEX;

namespace ELNERIO.Command
{
	internal class BCADCommand
	{
		public void RunCommand()
		{
			if (CommandShouldBeRun())
			{
				_RunCommand();
				return;
			}
			Bricscad.EditorInput.Editor editor = Bricscad.ApplicationServices.Application.DocumentManager.MdiActiveDocument.Editor;
			editor.WriteMessage("\r\nObleRa License is not valid");
		}

		protected virtual bool CommandShouldBeRun()
		{
			return TELRINEX.LicenseValidator.IsValid;
		}

		protected virtual void _RunCommand()
		{
		}
	}
}
