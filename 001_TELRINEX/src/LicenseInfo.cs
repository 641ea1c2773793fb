/*
 * Base license record that loads a signed key=value text file, checks its RSA signature, date
 * range, plugin and app version, and maps the license type string to a category. A static
 * constructor reads the install location from a machine uninstall registry key into
 * ObleRaDirectory. Valid needs FilePath set by the caller and loads the file unless the path
 * contains GarviTorDraw; in that case the subclass has already filled the properties. Subclasses
 * override Valid, call this base check and add their own type-specific steps.
 */
using Microsoft.Win32;
using TELRINEX.Common.Clss;
using TELRINEX.Common.Logs;
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;

namespace TELRINEX
{
	public class LicenseInfo
	{
		/// <summary>
		/// DongleLicense looks for these names on removable drives and takes the first name if both
		/// exist.
		/// </summary>
		protected const string LIC_FILE_NAME_1 = "oblera3signed.lic";

		protected const string LIC_FILE_NAME_2 = "oblerasigned.lic";

		protected const string PUBLIC_KEY = "<RSAKeyValue><Modulus>4fNbuyYRDGLvWBQJbDssRBQqSPwR987SlwRfuk4rzPzjRSqJgEAxLMJidUwh0tanLCAZY4K06AkZM9UkErlUTkfANyDaPT6vE4muMgFzVN7mDBR5Hy4j3UQJcfA9PhpDCb3iTz9XwpME0Lq0eD3FR24C2D3+SCkDi68p1Tou/KU=</Modulus><Exponent>AQAB</Exponent></RSAKeyValue>";

		private const string OBLERA_SUBKEY = @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{CADF4F14-134D-41C8-9694-ED2282F63492}_is1";

		public string Version { get; set; }

		public string SerialNumber { get; set; }

		public string Customer { get; set; }

		public string Company { get; set; }

		public DateTime Date { get; set; }

		public DateTime ValidFrom { get; set; }

		public DateTime ValidTo { get; set; }

		public string ID { get; set; }

		public string App { get; set; }

		public string AppVersion { get; set; }

		public string License { get; set; }

		public string DongleID { get; set; }

		public string EvalTime { get; set; }

		public string PluginID { get; set; }

		public string Sign { get; set; }

		public string Data { get; set; }

		public string LicenseContent { get; set; }

		public bool IsValid { get; protected set; }

		public ErrorCode ErrorCode { get; protected set; }

		/// <summary>
		/// Maps the License text to a category; null or unlisted text gives UNKNOWN, and RESELLER
		/// counts as a dongle type.
		/// </summary>
		public LicenseType GetLicenseType
		{
			get
			{
				switch (License)
				{
					case "DONGLE":
					case "UNIDONGLE":
					case "RESELLER":
					case "RESELLERDONGLE":
						return LicenseType.DONGLE;
					case "FULLMAC":
					case "RESELLERMAC":
					case "UNIMAC":
						return LicenseType.MAC;
					case "ONLINE":
					case "UNIONLINE":
					case "RESELLERONLINE":
						return LicenseType.ONLINE;
					case "FLOATING":
					case "RESELLERFLOATING":
						return LicenseType.FLOATING;
					case "EVAL":
						return LicenseType.EVAL;
					default:
						return LicenseType.UNKNOWN;
				}
			}
		}

		/// <summary>
		/// Set once by the static constructor; it stays empty when the registry key or value is
		/// missing, which Valid only logs.
		/// </summary>
		public static string ObleRaDirectory { get; private set; } = "";

		public string FilePath { get; set; } = "";

		/// <summary>
		/// Set by callers; ValidatePluginID requires the license's PluginID to contain this text as
		/// a substring.
		/// </summary>
		public static string plugin { get; set; } = "";

		public enum LicenseType : uint
        {
			ONLINE,
			MAC,
			DONGLE,
			EVAL,
			FLOATING,
			UNKNOWN
        }

		static LicenseInfo()
		{
			GetObleRaInstallDir();
		}

		private static void GetObleRaInstallDir()
		{
			RegistryKey localMachineReg;
			if (Environment.Is64BitOperatingSystem)
				localMachineReg = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry64);
			else
				localMachineReg = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry32);
			if (localMachineReg != null)
			{
				using (RegistryKey key = localMachineReg.OpenSubKey(OBLERA_SUBKEY))
				{
					if (key != null)
					{
						ObleRaDirectory = key.GetValue("InstallLocation", string.Empty)?.ToString();
					}
				}
				localMachineReg.Dispose();
			}
		}

		/// <summary>
		/// Each property comes from the single line that starts with its key, taking the trimmed
		/// text after the first '=', so "Version = 3" yields "3". SingleOrDefault throws if two
		/// lines share a prefix, and a missing line leaves null, which makes Substring throw.
		/// </summary>
		private void LoadLicenseInfo()
		{
			Log.WriteAsync("Start LoadLicenseInfo() from file " + FilePath);
			LicenseContent = File.ReadAllText(FilePath, Encoding.UTF8);
			var lines = LicenseContent.Split(new string[] { "\r\n", "\r", "\n" }, StringSplitOptions.RemoveEmptyEntries);
			var versionLine = lines.SingleOrDefault(line => line.StartsWith("Version"));
			var serialNumberLine = lines.SingleOrDefault(line => line.StartsWith("SerialNumber"));
			var customerLine = lines.SingleOrDefault(line => line.StartsWith("Customer"));
			var companyLine = lines.SingleOrDefault(line => line.StartsWith("Company"));
			var dateLine = lines.SingleOrDefault(line => line.StartsWith("Date"));
			var validFromLine = lines.SingleOrDefault(line => line.StartsWith("ValidFrom"));
			var validToLine = lines.SingleOrDefault(line => line.StartsWith("ValidTo"));
			var macLine = lines.SingleOrDefault(line => line.StartsWith("MAC"));
			// AppVersion lines also start with "App", so they are excluded here.
			var appLine = lines.SingleOrDefault(line => line.StartsWith("App") && !line.StartsWith("AppVersion"));
			var appVersionLine = lines.SingleOrDefault(line => line.StartsWith("AppVersion"));
			// The first line is skipped, so only later lines starting with "License" are
			// considered.
			var licenseLine = lines.Skip(1).SingleOrDefault(line => line.StartsWith("License"));
			var dongleIDLine = lines.SingleOrDefault(line => line.StartsWith("DongleID"));
			var evalTimeLine = lines.SingleOrDefault(line => line.StartsWith("EvalTime"));
			var signLine = lines.SingleOrDefault(line => line.StartsWith("sign"));
			var pluginIDLine = lines.SingleOrDefault(line => line.StartsWith("PluginID"));
			Version = versionLine.Substring(versionLine.IndexOf('=') + 1).Trim();
			SerialNumber = serialNumberLine.Substring(serialNumberLine.IndexOf('=') + 1).Trim();
			Customer = customerLine.Substring(customerLine.IndexOf('=') + 1).Trim();
			Company = companyLine.Substring(companyLine.IndexOf('=') + 1).Trim();
			// A date that fails to parse leaves the property unchanged, which is DateTime.MinValue
			// on a new instance.
			if (DateTime.TryParse(dateLine.Substring(dateLine.IndexOf('=') + 1).Trim(), out var result))
			{
				Date = result;
			}
			if (DateTime.TryParse(validFromLine.Substring(validFromLine.IndexOf('=') + 1).Trim(), out result))
			{
				ValidFrom = result;
			}
			if (DateTime.TryParse(validToLine.Substring(validToLine.IndexOf('=') + 1).Trim(), out result))
			{
				ValidTo = result;
			}
			ID = macLine.Substring(macLine.IndexOf('=') + 1).Trim();
			App = appLine.Substring(appLine.IndexOf('=') + 1).Trim();
			AppVersion = appVersionLine.Substring(appVersionLine.IndexOf('=') + 1).Trim();
			License = licenseLine.Substring(licenseLine.IndexOf('=') + 1).Trim();
			DongleID = dongleIDLine.Substring(dongleIDLine.IndexOf('=') + 1).Trim();
			EvalTime = evalTimeLine.Substring(evalTimeLine.IndexOf('=') + 1).Trim();
			Sign = signLine.Substring(signLine.IndexOf('=') + 1).Trim();
			PluginID = pluginIDLine.Substring(pluginIDLine.IndexOf('=') + 1).Trim();
			// Data is the whole file with the sign line removed and trimmed, the exact text whose
			// hash the signature must match.
			Data = LicenseContent.Replace(signLine, string.Empty).Trim();
			Log.WriteAsync("End LoadLicenseInfo()");
		}

		/// <summary>
		/// Hashes the UTF-8 bytes of Data with SHA1 and verifies the base64-decoded Sign against
		/// that hash with the embedded RSA public key; a Sign that is not valid base64 throws
		/// FormatException.
		/// </summary>
		private bool ValidateSignature()
		{
			Log.WriteAsync("Start ValidSignature()");
			byte[] array = Convert.FromBase64String(Sign);
			byte[] bytes = Encoding.UTF8.GetBytes(Data);
			byte[] array2;
			using (SHA1Managed sHA1Managed = new SHA1Managed())
			{
				array2 = sHA1Managed.ComputeHash(bytes);
			}
			bool flag;
			using (RSACryptoServiceProvider rSACryptoServiceProvider = new RSACryptoServiceProvider())
			{
				rSACryptoServiceProvider.FromXmlString(PUBLIC_KEY);
				flag = rSACryptoServiceProvider.VerifyHash(array2, CryptoConfig.MapNameToOID("SHA1"), array);
			}
			Log.WriteAsync("result ValidSignature():" + flag);
			return flag;
		}

		private bool ValidateDateRange()
		{
			Log.WriteAsync("Start ValidDateRange()");
			bool flag = false;
			// Both bounds at MinValue means no range. Otherwise ValidFrom must be today or
			// earlier, and ValidTo must be MinValue (open end) or today or later, so ValidFrom at
			// MinValue with ValidTo on a past day fails.
			if (ValidFrom == DateTime.MinValue && ValidTo == DateTime.MinValue)
			{
				flag = true;
			}
			if (!flag)
			{
				flag = (ValidFrom <= DateTime.Today && (ValidTo == DateTime.MinValue || DateTime.Today <= ValidTo));
			}
			Log.WriteAsync("Result ValidDateRange():" + flag);
			return flag;
		}

		protected virtual bool ValidatePluginID()
		{
			if (!PluginID.Contains(plugin))
			{
				Log.WriteAsync("Plugin " + plugin + " is not available");
				return false;
			}
			return true;
		}

		protected virtual bool ValidateAppVersion()
		{
			// A parse failure leaves result at 0.0, so an unreadable AppVersion fails as below
			// 4.0; "4.1" passes and "3.9" fails.
			double result = 0.0;
			try
			{
				CultureInfo cull = CultureInfo.CreateSpecificCulture("en");
				result = Convert.ToDouble(AppVersion, cull);
			}
			catch (Exception e)
			{
				Log.WriteAsync("Exception: " + e.ToString());
			}
			if (result < 4.0)
			{
				Log.WriteAsync("ObleRa" + AppVersion + "not supported!");
				return false;
			}
			return true;
		}

		public virtual bool Valid(bool force)
		{
			if (FilePath != string.Empty && File.Exists(FilePath))
			{
				// A missing install directory is only logged, and validation continues.
				if (ObleRaDirectory == string.Empty || !Directory.Exists(ObleRaDirectory))
				{
					Log.WriteAsync("ObleRa directory does not exist, directory is " + ObleRaDirectory);
				}
				// GarviTor file is informaion not the license content
				if (!FilePath.Contains("GarviTorDraw"))
					LoadLicenseInfo();
				// ONLINE types return false here unless force is set, before any signature check,
				// and IsValid is left unchanged.
				if (GetLicenseType == LicenseType.ONLINE && !force)
				{
					return false;
				}
				// All four checks run even when an earlier one fails, so each one logs its result.
				bool signValid = ValidateSignature();
				bool dateRangeValid = ValidateDateRange();
				bool pluginValid = ValidatePluginID();
				bool appVerValid = ValidateAppVersion();
				IsValid = (signValid && dateRangeValid && pluginValid && appVerValid);
				return IsValid;
			}
			return false;
		}

		/// <summary>
		/// Formats the evaluation countdown's remaining seconds; for example, 90000 gives
		/// 01:01:00:00.
		/// </summary>
		public virtual string GetTrialTimeLeft()
        {
			return TimeSpan.FromSeconds(EvalLicense.GetRemainTime()).ToString(@"dd\:hh\:mm\:ss");
        }
	}
}
