using System.IO;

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
			return Serializer.ReadFile<SettingInfo>(getSettingsFile());
		}

		public static void WriteSettings(SettingInfo settings)
		{
			Serializer.WriteFile(getSettingsFile(), settings);
		}
	}
}
