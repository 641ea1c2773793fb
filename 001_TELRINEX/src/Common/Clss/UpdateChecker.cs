/*
 * Downloads the package list, deserializes it and compares each entry for the plug-in with the
 * running assembly's version. OnNewVersion subscribers get the whole list when any entry is newer.
 */
using System;
using System.Linq;
using System.Net;
using TELRINEX.Common.Clss.Packages;
using TELRINEX.Common.Logs;
using TELRINEX.Common.Version;

namespace TELRINEX.Common.Clss
{
	public static class UpdateChecker
	{
		public const string UPDATE_URL = "http://update.telrinex.example/packages.xml";

		/// <summary>
		/// Raised on the thread that called Check4Update. It carries all packages, not only the
		/// newer one.
		/// </summary>
		public static event Action<LSEPackages> OnNewVersion;

		/// <summary>
		/// Fetches the package list and raises OnNewVersion when it holds a newer version of the
		/// plug-in; a failure is only logged.
		/// </summary>
		public static void Check4Update(string plugin)
		{
			LSEPackages packages;
			try
			{
				HttpWebRequest request = (HttpWebRequest)WebRequest.Create(UPDATE_URL);
				request.Timeout = 10000;
				using (WebResponse response = request.GetResponse())
				using (System.IO.StreamReader reader = new System.IO.StreamReader(response.GetResponseStream()))
				{
					packages = Serializer.Deserialize<LSEPackages>(reader.ReadToEnd());
				}
			}
			catch (Exception e)
			{
				Log.WriteAsync("Update check failed: " + e.Message);
				return;
			}
			System.Version current = VersionInfo.GetVersion(plugin);
			if ((packages.Package ?? new LSEPackage[0]).Any(p => p.plugin == plugin && System.Version.TryParse(p.version, out System.Version v) && v > current))
			{
				OnNewVersion?.Invoke(packages);
			}
		}
	}
}
