/*
 * Opens the log file with its associated program, even without a valid license. The Process handle
 * is disposed at once, which does not close that program.
 */
using Bricscad.ApplicationServices;
using Bricscad.Ribbon;
using TELRINEX.Common.Logs;
using PCViews;
using System.Diagnostics;

namespace ELNERIO.Command
{
	internal class ViewLog : BCADCommand
	{
		protected override bool CommandShouldBeRun()
		{
			return true;
		}

		protected override void _RunCommand()
		{
			using (Process.Start(Log.GetLogFilename()))
			{
			}
		}
	}
}
