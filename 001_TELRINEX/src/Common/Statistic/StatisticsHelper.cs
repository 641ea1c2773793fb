using System.IO;
using TELRINEX.Common.Clss;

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
			return Serializer.ReadFile<Statistics>(getStatisticsFile()) ?? new Statistics();
		}

		public static void Save(Statistics statistics)
		{
			Serializer.WriteFile(getStatisticsFile(), statistics);
		}
	}
}
