/*
 * Validates a license kept as an XML file under the common application data folder. Valid
 * deserializes the file into licTrust and picks the first License entry marked active into the
 * static activeLicense. It cuts that entry's raw XML into licenseString and copies the entry's
 * fields into the base properties, including the signed Data text. After LicenseInfo.Valid checks
 * signature, dates, plugin and version, it requires the GARVITOR_DRAW app name and an AppVersion
 * of at least 3.0. The license type then picks the last step: a server check, a haspid match in a
 * dongle-state file, or a hardware ID match. Current-user registry values supply the remaining
 * trial time and the dongle-state path.
 */
using System.Runtime.InteropServices;

namespace TELRINEX
{
	using Common.Clss;
	using Common.Logs;
	using System;
	using System.Globalization;
	using System.Security.Cryptography;
	using System.IO;
	using System.Xml;
	using Microsoft.Win32;
	using System.Text.RegularExpressions;
	using System.Collections.Generic;
	using System.Net.NetworkInformation;

	[Guid("6914EE40-0100-45D3-A7C9-6176DD97AEBF"), ComVisible(true)]
	public class GarviTorLicense : LicenseInfo
	{
		private static string appDataFolder = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData);

		/// <summary>
		/// Fixed license file location; Valid uses it when it exists and otherwise falls back to
		/// any FilePath already set.
		/// </summary>
		private static string pathLic = Path.Combine(appDataFolder, "GarviTor Ltd\\GarviTorDraw\\geoslamdraw.lic");

		private const string GarviTorDraw_KEY = @"Software\GarviTorDraw";

		private const string GARVITOR_DRAW = "GarviTorDraw";

		public const string LICENSE_SERVER_URL = "http://license-server.example/licenseverify_override41.php?";

		/// <summary>
		/// Static, so the entry chosen by the latest isLicenseActive call is shared with every
		/// instance and with callers that read it after validation.
		/// </summary>
		public static LicTrustLicense activeLicense;

		private LicTrust licTrust;

		private static string licenseString;

		/// <summary>
		/// Raw XML of the active License entry as sliced by isLicenseActive, taken before
		/// getlicenseAsString strips attributes; it is passed to the online check.
		/// </summary>
		public static string licenseStringURL;

		/// <summary>
		/// Trimmed file text set by readLicenseFile and then cut down in place by isLicenseActive.
		/// </summary>
		private string content;

		private const double GARVITOR_APP_VER = 3.0;

		/// <summary>
		/// Reads the encoded "pe" value from GarviTorDraw_KEY in the current-user hive, using the
		/// registry view that matches the OS bitness, and returns 0 when the key is absent.
		/// </summary>
		public static int GetRemainTime()
		{
			RegistryKey localMachineReg;
			if (Environment.Is64BitOperatingSystem)
				localMachineReg = RegistryKey.OpenBaseKey(RegistryHive.CurrentUser, RegistryView.Registry64);
			else
				localMachineReg = RegistryKey.OpenBaseKey(RegistryHive.CurrentUser, RegistryView.Registry32);
			if (localMachineReg != null)
			{
				using (RegistryKey key = localMachineReg.OpenSubKey(GarviTorDraw_KEY))
				{
					if (key != null)
					{
						int remainSec = LicenseUtil.decodeSec(key.GetValue("pe", string.Empty)?.ToString());
						Log.WriteAsync("Time remain is " + remainSec);
						return remainSec;
					}
				}
				localMachineReg.Dispose();
			}
			return 0;
		}

		/// <summary>
		/// Returns the "DongleState" registry path if it names an existing file. Otherwise,
		/// including when the key or value is missing, it returns a fixed path under the user
		/// profile, which may not exist either.
		/// </summary>
		public static string GetDongleStateLocation()
		{
			var dongleStateLocation = string.Empty;
			RegistryKey localMachineReg;
			if (Environment.Is64BitOperatingSystem)
				localMachineReg = RegistryKey.OpenBaseKey(RegistryHive.CurrentUser, RegistryView.Registry64);
			else
				localMachineReg = RegistryKey.OpenBaseKey(RegistryHive.CurrentUser, RegistryView.Registry32);
			if (localMachineReg != null)
			{
				using (RegistryKey key = localMachineReg.OpenSubKey(GarviTorDraw_KEY))
				{
					if (key != null)
					{
						dongleStateLocation = key.GetValue("DongleState", string.Empty)?.ToString();
					}
				}
				localMachineReg.Dispose();
			}

			if (!File.Exists(dongleStateLocation))
			{
				dongleStateLocation = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile),
					@"garvitor-processing\config\dongle-state");
			}
			return dongleStateLocation;
		}

		public override string GetTrialTimeLeft()
		{
			return TimeSpan.FromSeconds(GetRemainTime()).ToString(@"dd\:hh\:mm\:ss");
		}

		/// <summary>
		/// force true if call internally from ObleRa
		/// </summary>
		public override bool Valid(bool force = false)
		{
			Log.WriteAsync("GarviTor license start Valid()");

			if (File.Exists(pathLic))
			{
				FilePath = pathLic;
			}

			if (!File.Exists(FilePath))
			{
				Log.WriteAsync("Garvitor license file does not exist, file path: " + FilePath);
				return false; 
			}

			// Order matters: readLicenseInfo fills licTrust and content, isLicenseActive needs
			// both to choose the entry and slice its XML, and bufferLicenseVariables needs that
			// slice to build Data.
			readLicenseInfo();

			bool licenseActiveResult = isLicenseActive();

			bufferLicenseVariables();

			// base.Valid runs first; because pathLic contains GarviTorDraw, it checks the buffered
			// properties without reloading the file. For ONLINE types it returns false unless
			// force is true, so the online branch below is reached only with force set.
			IsValid = base.Valid(force) && licenseActiveResult;

			if (!IsValid)
			{
				Log.WriteAsync("GarviTor license is not valid");
				return false;
			}

			if (!App.Equals(GARVITOR_DRAW, StringComparison.OrdinalIgnoreCase))
			{
				Log.WriteAsync("GarviTor license App is not GarviTorDraw");
				IsValid = false;
				return false;
			}

			// The "en" culture makes a dot the decimal separator, so "2.9" gives 2.9, which is
			// below 3.0 and fails with APP_VER_NOT_VALID; text that is not a number throws here.
			CultureInfo culture = CultureInfo.CreateSpecificCulture("en");
			if (Convert.ToDouble(AppVersion, culture) < GARVITOR_APP_VER)
			{
				Log.WriteAsync("The AppVersion must be >= " + GARVITOR_APP_VER + ", current version is " + AppVersion);
				IsValid = false;
				ErrorCode = ErrorCode.APP_VER_NOT_VALID;
				return false;
			}

			switch (GetLicenseType)
			{
				case LicenseInfo.LicenseType.ONLINE:
					{
						
						Log.WriteAsync("GarviTor License is " + License + ", call server for validate");
						if (NetworkInterface.GetIsNetworkAvailable())
						{
							// The major version is the text before the first dot, so "3.1.0" gives
							// "3"; a version with no dot makes IndexOf return -1, and Substring
							// then throws.
							var garvitorVersion = licTrust.version.Substring(0, (licTrust.version.IndexOf(".")));
							IsValid = OnlineLicenseUtil.Verify(LICENSE_SERVER_URL, garvitorVersion, activeLicense, licenseStringURL, false);
						}
						else
						{
							IsValid = false;
							Log.WriteAsync("GarviTor license unable to validate online, the network is not available");
						}
						break;
					}
				case LicenseInfo.LicenseType.DONGLE:
					{
						var dongleState = GetDongleStateLocation();

						if (!File.Exists(dongleState))
						{
							IsValid = false;
							Log.WriteAsync("GarviTor license dongle-state file does not exist.");
							return false;
						}
						var fileContents = File.ReadAllText(dongleState);
						// The lazy group takes everything after "haspid": up to the next comma, so
						// for "haspid":12345, the value is "12345", including any spaces or quotes
						// present, and it is compared case-insensitively with DongleID.
						var regex = new Regex("\"haspid\":(.*?),");
						var regexResult = regex.Match(fileContents);
						if (!regexResult.Success)
						{
							IsValid = false;
							Log.WriteAsync("GarviTor license could not found haspid");
							return false;
						}
						var haspid = regexResult.Groups[1].Value;
						if (!haspid.Equals(DongleID, StringComparison.OrdinalIgnoreCase))
						{
							IsValid = false;
							Log.WriteAsync("GarviTor License haspid (" + haspid + ") is not equals with DongleID (" + DongleID + ")");
						}

						break;
					}
				case LicenseInfo.LicenseType.FLOATING:
					{
						Log.WriteAsync("License is " + License + ", validate for ID:" + ID);
						// FLOATING compares the local hardware ID with the CpuHash that
						// bufferLicenseVariables copied into ID.
						if (HardwareUtil.GetUniqueID().Equals(ID, StringComparison.OrdinalIgnoreCase))
						{
							Log.WriteAsync(ID + " ID is ok");
							IsValid = true;
						}
						else
						{
							IsValid = false;
							Log.WriteAsync(ID + " ID is invalid");
						}

						break;
					}
				default:
					{
						IsValid = false;
						Log.WriteAsync("GarviTor License type is not valid:" + License);
						return false;
					}
			}
			return IsValid;
		}
		/// <summary>
		/// Dates that fail to parse become DateTime.MinValue, which ValidateDateRange treats as an
		/// open bound.
		/// </summary>
		private void bufferLicenseVariables()
		{
			App = activeLicense.App;
			AppVersion = activeLicense.AppVersion;
			License = activeLicense.LicenseType;
			ID = activeLicense.CpuHash;
			Sign = activeLicense.signc14n;
			// Data is the active entry's XML with signature attributes removed, the text whose
			// SHA1 hash the base class checks against Sign.
			Data = getlicenseAsString();
			Version = licTrust.version.Substring(0, (licTrust.version.IndexOf(".")));
			SerialNumber = activeLicense.SerialNumber;
			Customer = activeLicense.Customer;
			Company = activeLicense.CompanyName;
			DongleID = activeLicense.DongleHash;
			EvalTime = "";
			PluginID = activeLicense.PluginID;

			DateTime.TryParse(activeLicense.Date, out DateTime date);
			Date = date;

			DateTime.TryParse(activeLicense.ValidFrom, out DateTime validFrom);
			ValidFrom = validFrom;

			DateTime.TryParse(activeLicense.ValidTo, out DateTime validTo);
			ValidTo = validTo;
		}
		private void readLicenseInfo()
		{
			String content = readLicenseFile(pathLic);
			
			try
			{
				// A deserialization failure is only logged, and isLicenseActive then works with
				// whatever licTrust already holds.
				licTrust = Serializer.Deserialize<LicTrust>(content);
			}
			catch (Exception e)
			{
				Log.WriteAsync(e);
				Log.WriteAsync("Could not read XML License");
			}
		}
		private string readLicenseFile(string pathLic)
		{
			content = "";
			try
			{
				// The file is opened read-write with no sharing, so any other open handle makes
				// this fail; every exception is swallowed and an empty string is returned.
				using (FileStream fs = File.Open(pathLic, FileMode.Open, FileAccess.ReadWrite, FileShare.None))
				{
					using (StreamReader reader = new StreamReader(fs))
					{
						content = reader.ReadToEnd().Trim();
					}
				}
			}
			catch
			{
			}
			return content;
		}

		/// <summary>
		/// Returns whether any entry has active equal to "true"; if none does, licenseNumber ends
		/// equal to the entry count and no slice is taken below.
		/// </summary>
		private bool isLicenseActive()
		{
			// getting active license
			int licenseNumber = 0;
			bool success = false;
			for (licenseNumber = 0; licenseNumber < licTrust.License.GetLength(0); licenseNumber++)
				if (licTrust.License[licenseNumber].active == "true")
				{
					activeLicense = licTrust.License[licenseNumber];
					success = true;
					break;
				}

			// fix the header format to convert current string out of class to XMLDocument for extracting part of security information
			List<string> preLicTrust = new List<string>(content.Split('\n'));
			// Drops the first three lines and the last line, then joins the rest with no
			// separator, so the result depends on the file keeping that header and footer layout.
			preLicTrust.RemoveRange(0, 3);
			preLicTrust.RemoveAt(preLicTrust.Count - 1);
			content = "";
			for (int i = 0; i < preLicTrust.Count; i++)
				content += preLicTrust[i];

			int j = 0;
			// Splitting on "</License>" gives one piece per entry in document order, and the
			// closing tag is appended back to the chosen piece. With entries A and B where B is
			// active, licenseNumber is 1 and the second piece is taken.
			foreach (var sResult in content.Split(
				new string[] { "</License>" },
				StringSplitOptions.None))
			{
				if (j == licenseNumber)
				{
					licenseString = sResult;
					licenseString += "    </License>";
					licenseStringURL = licenseString;
					break;
				}
				j++;
			}

			return success;
		}

		/// <summary>
		/// Parses the saved entry, removes the signc14n, encryption and active attributes from its
		/// root, and writes the result back into licenseString. Because ValidateSignature hashes
		/// these exact bytes, empty CpuHash and DongleHash elements that OuterXml writes
		/// self-closing are rewritten as explicit open and close pairs.
		/// </summary>
		private string getlicenseAsString()
		{

			XmlDocument doc = new XmlDocument();
			doc.LoadXml(licenseString);
			var l = doc.DocumentElement;

			var signc14n = l.Attributes["signc14n"];
			l.Attributes.Remove(l.Attributes["signc14n"]);
			l.Attributes.Remove(l.Attributes["encryption"]);
			l.Attributes.Remove(l.Attributes["active"]);
			licenseString = doc.OuterXml.ToString();
			//if CpuHash or DongleHash are empty
			if (licenseString.Contains("<CpuHash />"))
			{
				licenseString = licenseString.Replace("<CpuHash />", "<CpuHash></CpuHash>");
			}
			if (licenseString.Contains("<DongleHash />"))
			{
				licenseString = licenseString.Replace("<DongleHash />", "<DongleHash></DongleHash>");
			}

			return licenseString;
		}
	}
}
