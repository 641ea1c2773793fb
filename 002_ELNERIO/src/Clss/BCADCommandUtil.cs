/*
 * Queues a string on the active BricsCAD document's command line, activating the document and
 * echoing the text, and prints an optional message to its editor. An empty or null message prints
 * nothing.
 */
using Bricscad.ApplicationServices;
using Bricscad.EditorInput;

namespace ELNERIO.Clss
{
	internal static class BCADCommandUtil
	{
		public static void SendCommand(string cmd, string message = "")
		{
			Bricscad.ApplicationServices.Document mdiActiveDocument = Bricscad.ApplicationServices.Application.DocumentManager.MdiActiveDocument;
			mdiActiveDocument.SendStringToExecute(cmd, true, false, true);
			if (!string.IsNullOrEmpty(message))
			{
				mdiActiveDocument.Editor.WriteMessage(message);
			}
		}

		public static void WriteMessage(string message = "")
		{
			Bricscad.ApplicationServices.Document mdiActiveDocument = Bricscad.ApplicationServices.Application.DocumentManager.MdiActiveDocument;
			if (!string.IsNullOrEmpty(message))
			{
				mdiActiveDocument.Editor.WriteMessage(message);
			}
		}
	}
}
