/*
 * Deactivates the license after a Yes/No confirmation. A failed deactivation shows an alert and
 * changes nothing else; a successful one disconnects the point listener. Running this command
 * still requires a valid license.
 */
using Bricscad.ApplicationServices;
using Bricscad.EditorInput;
using Bricscad.Ribbon;
using ELNERIO.Clss;
using TELRINEX.Common.Clss;
using TELRINEX.Common.Logs;
using System.Windows;

namespace ELNERIO.Command
{
	internal class DeActive : BCADCommand
	{
		protected override void _RunCommand()
		{
			MessageBoxResult messageBoxResult = System.Windows.MessageBox.Show("Are you sure you want to deactivate license?", "ObleRa " + PluginInfo.plugin, MessageBoxButton.YesNo, MessageBoxImage.Question);
			if (messageBoxResult == MessageBoxResult.Yes)
			{
				bool flag = TELRINEX.LicenseValidator.DeActive();
				if (!flag)
				{
					Bricscad.ApplicationServices.Application.ShowAlertDialog("Deactivate license command was unsuccessful");
					return;
				}
				CONNECT_OBLERA.Disconnect();
			}
		}
	}
}
