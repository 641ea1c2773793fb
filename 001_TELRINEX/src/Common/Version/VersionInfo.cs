namespace TELRINEX.Common.Version
{
	public static class VersionInfo
	{
		/// <summary>
		/// Both parts ship with one version, so the plug-in's version is this assembly's.
		/// </summary>
		public static System.Version GetVersion(string plugin)
		{
			return typeof(VersionInfo).Assembly.GetName().Version;
		}
	}
}
