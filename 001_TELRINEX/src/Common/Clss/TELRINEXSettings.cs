using System;
using System.IO;
using TELRINEX.Common.Logs;

namespace TELRINEX.Common.Clss
{
	public static class TELRINEXSettings
	{
		public static string getSettingsFile()
		{
			return Path.Combine(PluginInfo.getDataFolder(), "Settings.xml");
		}

		/// <summary>
		/// The saved settings; null when there is no settings file or it can't be read.
		/// </summary>
		public static SettingInfo ReadSettings()
		{
			string file = getSettingsFile();
			if (!File.Exists(file)) return null;
			try
			{
				return Serializer.Deserialize<SettingInfo>(File.ReadAllText(file));
			}
			catch (Exception e)
			{
				Log.WriteAsync(e);
				return null;
			}
		}

		public static void WriteSettings(SettingInfo settings)
		{
			File.WriteAllText(getSettingsFile(), Serializer.Serialize(settings));
		}
	}
}
