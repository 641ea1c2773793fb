/*
 * Sends one licence check to a server as a query string and turns its plain-text reply into a yes
 * or no. Any failure is logged and read as no.
 */
using System;
using System.IO;
using System.Net;
using TELRINEX.Common.Logs;

namespace TELRINEX.Common.Clss
{
	public static class OnlineLicenseUtil
	{
		/// <summary>
		/// Asks the licence server about the licence; true only when it answers OK, false on any
		/// other answer or failure.
		/// </summary>
		public static bool Verify(string url, string version, LicTrustLicense license, string licenseString, bool release)
		{
			try
			{
				// The parameters are appended straight onto url, so url must already end where
				// parameters begin. Each free-text value is escaped; the machine ID is hex and
				// needs no escaping.
				string query = url + "version=" + Uri.EscapeDataString(version)
					+ "&serial=" + Uri.EscapeDataString(license.SerialNumber ?? string.Empty)
					+ "&id=" + HardwareUtil.GetUniqueID()
					+ "&release=" + (release ? "1" : "0")
					+ "&license=" + Uri.EscapeDataString(licenseString ?? string.Empty);
				HttpWebRequest request = (HttpWebRequest)WebRequest.Create(query);
				request.Timeout = 10000;
				using (WebResponse response = request.GetResponse())
				using (StreamReader reader = new StreamReader(response.GetResponseStream()))
				{
					string answer = reader.ReadToEnd().Trim();
					Log.WriteAsync("License server answered: " + answer);
					// Trim drops surrounding whitespace such as a trailing line break. Any other
					// text counts as a refusal, including "ok", since the comparison is
					// case-sensitive.
					return answer == "OK";
				}
			}
			catch (Exception e)
			{
				Log.WriteAsync("License server verification failed: " + e.Message);
				return false;
			}
		}
	}
}
