/*
 * Sends a fixed string, given at construction, to the active document's command line as it is and
 * without echo. The string must carry its own terminator to execute.
 */
using Bricscad.ApplicationServices;
using Bricscad.Ribbon;

namespace ELNERIO.Command
{
	internal class LispCommands : BCADCommand
	{
		protected string command;

		public LispCommands(string lspCommand)
		{
			command = lspCommand;
		}

		protected override void _RunCommand()
		{
			Bricscad.ApplicationServices.Application.DocumentManager.MdiActiveDocument.SendStringToExecute(command, true, false, false);
		}
	}
}
