/*
 * Looks for a license file on removable drives and, beyond the base checks, asks an external
 * licServer32.exe process to confirm the dongle. For each removable drive, Valid stores one of two
 * file names in FilePath and runs LicenseInfo.Valid to load and verify the file. It then accepts
 * only dongle and reseller license types. When AppVersion with its dots removed is 37 or more, it
 * sends a random hex key to the helper, XORs the helper's reply with that key and compares the
 * decoded dongle line with the file's DongleID. The first drive that passes returns true;
 * otherwise IsValid as left by the last attempt is returned.
 */
using TELRINEX.Common.Clss;
using TELRINEX.Common.Logs;
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;

namespace TELRINEX
{
	[Guid("5C4F9B2C-B1F1-4C2D-A1C4-EFC0F22CE2E3"), ComVisible(true)]
	public class DongleLicense : LicenseInfo
	{
		public override bool Valid(bool force = false)
		{
			// The whole drive scan runs five times, and a failing drive only continues, so a drive
			// that passes on any pass returns at once.
			for (int i = 0; i < 5; i++)
			foreach (DriveInfo drive in DriveInfo.GetDrives())
			{
				if (drive.DriveType == DriveType.Removable)
				{
					string file1 = Path.Combine(drive.Name, LicenseInfo.LIC_FILE_NAME_1);
					string file2 = Path.Combine(drive.Name, LicenseInfo.LIC_FILE_NAME_2);
					// When neither name exists on this drive, FilePath keeps the value from an
					// earlier drive or its initial empty string, and the check below decides
					// whether to go on.
					if (File.Exists(file1)) FilePath = file1;
					else if (File.Exists(file2)) FilePath = file2;
					if (!File.Exists(FilePath)) continue;
					Log.WriteAsync("Dongle license start Valid()");
					IsValid = base.Valid(force);
					if (!IsValid)
					{
						Log.WriteAsync("Dongle license is not valid");
						continue;
					}
					string[] acceptLicenseTypes = new string[]{ "DONGLE", "RESELLER", "UNIDONGLE", "RESELLERDONGLE" };
					if (!acceptLicenseTypes.Contains(License))
					{
						IsValid= false;
						continue;
					} 
					// Dots are removed before parsing, so "3.7" becomes 37 and takes the helper
					// path, while "3.6" becomes 36 and returns valid here; a non-numeric
					// AppVersion makes int.Parse throw FormatException.
					if (int.Parse(AppVersion.Replace(".", string.Empty)) < 37)
					{
						Log.WriteAsync("Dongle license is valid");
						IsValid = true;
						return IsValid;
					}
					// The key is kept because it is needed again to undo the XOR on the helper's
					// reply.
					string hexTmp = LicenseUtil.randHexKey(128);
					string licserver32Res = GetLicserver32Result(hexTmp);

					if (string.IsNullOrEmpty(licserver32Res) || licserver32Res.StartsWith("ErrorCode"))
					{
						Log.WriteAsync("Validate dongle licserver32 error:" + licserver32Res);
						IsValid = false;
						continue;
					}

					string[] result = licserver32Res.Split(new string[] { "\r\n", "\r", "\n" }, StringSplitOptions.RemoveEmptyEntries);
					// The raw output must split into exactly three non-empty lines, and only the
					// middle line is decoded.
					if (result.Length != 3)
					{
						Log.WriteAsync("licserver32 result in incorrect format:" + licserver32Res);
						IsValid = false;
						continue;
					}
					string command = result[1];
					byte[] commandByteData = new byte[command.Length / 2];
					LicenseUtil.hex2Char(command, commandByteData);
					byte[] hexByteData = new byte[128];
					LicenseUtil.hex2Char(hexTmp, hexByteData);
					// Each command byte is XORed with the key byte at the same index; hexByteData
					// holds 128 bytes, so this loop relies on the command having at most 256 hex
					// characters.
					for (int i2 = 0; i2 < command.Length / 2; i2++)
					{
						commandByteData[i2] ^= hexByteData[i2];
					}
					string commandResult = Encoding.ASCII.GetString(commandByteData);
					result = commandResult.Split(new string[] { "\r\n", "\r", "\n" }, StringSplitOptions.RemoveEmptyEntries);
					if (result.Length != 3)
					{
						Log.WriteAsync("licserver32 result decoded in incorrect format:" + commandResult);
						IsValid = false;
						continue;
					}
					// The third decoded line, with the "DongleID:" label removed and trimmed, must
					// equal the DongleID loaded from the license file.
					if (result[2].Replace("DongleID:", string.Empty).Trim() == DongleID)
					{
						IsValid = true;
						return true;
					}
				}
			}
			return IsValid;
		}

		private static string GetLicserver32Result(string hexTmp)
		{
			string result;
			// The helper is started from ObleRaDirectory with "-d" and the key, and stdout is read
			// to the end before WaitForExit, so the call blocks until the process has written
			// everything and exited.
			using (Process process = Process.Start(new ProcessStartInfo
			{
				CreateNoWindow = true,
				FileName = Path.Combine(LicenseInfo.ObleRaDirectory, "licServer32.exe"),
				UseShellExecute = false,
				RedirectStandardOutput = true,
				RedirectStandardError = true,
				Arguments = "-d " + hexTmp
			}))
			{
                result = process.StandardOutput.ReadToEnd();
				process.WaitForExit();
			}
			return result;
		}
	}
}
