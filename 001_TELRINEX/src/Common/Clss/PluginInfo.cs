using System;
using System.IO;

namespace TELRINEX.Common.Clss
{
	/// <summary>
	/// The plug-in tag, set first at load, and the names and paths derived from it.
	/// </summary>
	public static class PluginInfo
	{
		public static string plugin { get; set; } = "";

		/// <summary>
		/// The user's application-data folder of the product, created when missing.
		/// </summary>
		public static string getDataFolder()
		{
			return Directory.CreateDirectory(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "TELRINEX")).FullName;
		}

		public static string getPluginLicenseLetter()
		{
			switch (plugin)
			{
				case "4Brics":
					return "B";
				default:
					return plugin;
			}
		}

		public static string getLOG_FILE_NAME()
		{
			return "ObleRa" + plugin + ".log";
		}

		public static string getPluginHiddenFile()
		{
			return Path.Combine(getDataFolder(), "." + plugin + "time");
		}

		public static string getPluginRegistryPath()
		{
			return @"Software\TELRINEX\ObleRa" + plugin;
		}
	}
}
