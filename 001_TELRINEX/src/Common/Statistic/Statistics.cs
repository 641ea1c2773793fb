namespace TELRINEX.Common.Statistic
{
	/// <summary>
	/// Usage kept on the user's machine: the languages chosen, the latest last.
	/// </summary>
	public class Statistics
	{
		public StatisticsSystem System { get; set; } = new StatisticsSystem();
	}

	public class StatisticsSystem
	{
		public string Languages { get; set; } = "";
	}
}
