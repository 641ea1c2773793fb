using System;
using System.IO;
using TELRINEX.Common.Clss;
using TELRINEX.Common.Logs;

namespace TELRINEX.Common.Statistic
{
	public static class StatisticsHelper
	{
		public static string getStatisticsFile()
		{
			return Path.Combine(PluginInfo.getDataFolder(), "Statistics.xml");
		}

		/// <summary>
		/// The saved statistics, or new ones when there are none yet.
		/// </summary>
		public static Statistics Statistics()
		{
			string file = getStatisticsFile();
			try
			{
				if (File.Exists(file)) return Serializer.Deserialize<Statistics>(File.ReadAllText(file));
			}
			catch (Exception e)
			{
				Log.WriteAsync(e);
			}
			return new Statistics();
		}

		public static void Save(Statistics statistics)
		{
			File.WriteAllText(getStatisticsFile(), Serializer.Serialize(statistics));
		}
	}
}
