/*
 * Runs an evaluation countdown whose state lives in static fields shared by every instance. Valid
 * restores the remaining seconds from a hidden file, or from the current-user registry when that
 * file is absent. If any seconds remain, it marks the license as EVAL and starts a ten-second
 * timer. Each tick subtracts 10 and saves the value to both the file and the registry at
 * intervals. At zero the timer stops, the value is saved and LicenseValidator.DeActive is called,
 * and Stop and the finalizer also save to both stores.
 */
using System;
using System.IO;
using System.Timers;
using Microsoft.Win32;
using TELRINEX.Common.Version;
using TELRINEX.Common.Clss;
using TELRINEX.Common.Logs;
using System.Text;
using System.Runtime.InteropServices;

namespace TELRINEX
{
	[Guid("A2F712A2-20E4-4ECD-BEBE-FBD3E012C910"), ComVisible(true)]
	public class EvalLicense : LicenseInfo
	{
		private static string PATH_2_TIME_REMAIN_FILE = PluginInfo.getPluginHiddenFile();

		private static string PATH_2_REGISTRY_KEY = PluginInfo.getPluginRegistryPath();

		private static int licenseVersion = 2;

		/// <summary>
		/// Remaining evaluation seconds, starting at 90000 when neither store supplies a value;
		/// GetRemainTime returns it directly.
		/// </summary>
		private static int evalTime = 90000;

		/// <summary>
		/// Ticks since the last periodic save, used by everyTenSeconds.
		/// </summary>
		private static int cycles = 0;

		private static System.Timers.Timer Timer;

        ~EvalLicense()
        {
            try
            {
                Timer.Stop();
                Timer.Dispose();
            }
            catch(NullReferenceException)
            {
                // Timer may not be initiated, ignore such exception
            }
            writeFile();
            WriteRegistryKey();
        }
		/// <summary>
		/// Ends a running countdown and saves the time left; without a countdown nothing is written.
		/// </summary>
		internal static void Stop()
		{
			if (Timer == null) return;
			Timer.Stop();
			Timer.Dispose();
			Timer = null;
			writeFile();
			WriteRegistryKey();
		}

		public static int GetRemainTime()
		{
			return evalTime;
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
			readFile();
			if (evalTime > 0)
			{
				IsValid = true;
				License = "EVAL";
				// Each call creates a new timer and stores it in the static field, replacing the
				// reference to any earlier one.
				setTimer();
			}
			// IsValid is only set to true above, so with no time left it keeps this instance's
			// earlier value, which is false on a new instance.
			if (!IsValid)
			{
				Log.WriteAsync("Evaluation license is not valid. Time left is: "+evalTime);
				ErrorCode = ErrorCode.NO_TIME_LEFT_EVAL_MODE;
			} 
            else
            {
				ErrorCode = ErrorCode.EVAL_MODE;
			}
            Log.WriteAsync("End " + License + " license check with result:" + IsValid);
			return IsValid;
		}

		/// <summary>
		/// Splits the file text on commas and returns the trimmed text after the colon of the first
		/// field containing "pe:", or an empty string if there is none. For "appversion: A,",
		/// "licversion: B,", "pe: C", the third field yields "C".
		/// </summary>
		private static string readEvalTimeFromFile(string filename)
		{
			StreamReader streamReader = new StreamReader(filename, Encoding.Default);
			string[] array = streamReader.ReadToEnd().Trim().Split(new char[]
			{
				','
			});
			streamReader.Close();
			string text = "";
			foreach (string text2 in array)
			{
				if (text2.Contains("pe:"))
				{
					string[] array3 = text2.Split(new char[]
					{
						':'
					});
					text = array3[1].Trim();
					break;
				}
			}
			return text;
		}

		private static void writeFile()
		{
			// Three lines are written, with every value passed through LicenseUtil.encodeString;
			// on reading, readEvalTimeFromFile extracts only the pe field.
			string str = "appversion: " + LicenseUtil.encodeString(VersionInfo.GetVersion(PluginInfo.plugin).ToString(2)) + ",";
			string str2 = "licversion: " + LicenseUtil.encodeString(licenseVersion.ToString()) + ",";
			string str3 = "pe: " + LicenseUtil.encodeString(evalTime.ToString());
			try
			{
				string[] value = { str, str2, str3 };
				File.WriteAllLines(PATH_2_TIME_REMAIN_FILE, value);
			}
			catch (IOException e)
			{
				Log.WriteAsync(e);
			}
		}

		private static void readFile()
		{
			if (File.Exists(PATH_2_TIME_REMAIN_FILE))
			{
				try
				{
					// Any read or conversion failure, including an empty pe value, is logged and
					// leaves evalTime unchanged; the registry is read only when the file is
					// missing.
					evalTime = Convert.ToInt32(LicenseUtil.decodeString(readEvalTimeFromFile(PATH_2_TIME_REMAIN_FILE)));
					return;
				}
				catch (Exception e)
				{
					Log.WriteAsync(e);
					return;
				}
			}
            else
            {
				Log.WriteAsync("EvalLicense time remain file does not exist. Reading from Registry.");
                ReadRegistryKey();
			}
		}

		private static void ReadRegistryKey()
		{
			RegistryKey registryKey = Registry.CurrentUser.OpenSubKey(PATH_2_REGISTRY_KEY);
			if (registryKey != null)
			{
				try
				{
					// A missing "pe" value makes GetValue return null, so ToString throws
					// NullReferenceException, which is caught and logged, and evalTime keeps its
					// value.
					evalTime = Convert.ToInt32(LicenseUtil.decodeString(registryKey.GetValue("pe").ToString()));
				}
				catch (NullReferenceException)
                {
					Log.WriteAsync("No pe in registry!");
                }
			}
		}

		private static void WriteRegistryKey()
        {
			try
			{
				// CreateSubKey opens the key or creates it, so the three values are written either
				// way.
				RegistryKey registryKey = Registry.CurrentUser.CreateSubKey(PATH_2_REGISTRY_KEY);
				registryKey.SetValue("appversion", LicenseUtil.encodeString(VersionInfo.GetVersion(PluginInfo.plugin).ToString(2)));
				registryKey.SetValue("licversion", LicenseUtil.encodeString(licenseVersion.ToString()));
				registryKey.SetValue("pe", LicenseUtil.encodeString(evalTime.ToString()));
			}
			catch (Exception e)
            {
				Log.WriteAsync(e);
            }
		}

		private static void setTimer()
		{
			// The 10000 ms interval matches the 10 subtracted per tick, so evalTime counts
			// seconds.
			Timer = new System.Timers.Timer(10000.0);
			Timer.Elapsed += new ElapsedEventHandler(everyTenSeconds);
			Timer.AutoReset = true;
			Timer.Enabled = true;
		}


		private static void everyTenSeconds(object source, ElapsedEventArgs e)
		{
			if (evalTime > 0)
			{
				evalTime -= 10;
				// cycles is compared before it is incremented, so values 0 to 5 only count up and
				// 6 triggers the save before the reset to 0. That gives a save every seventh tick,
				// or every 70 seconds.
				if (cycles++ == 6)
				{
					writeFile();
					WriteRegistryKey();
					cycles = 0;
				}
			}
            else
            {
				// Once evalTime is no longer positive, the timer stops and the final value is
				// saved to both stores before deactivation.
				Timer.Stop();
				Timer.Dispose();
				writeFile();
				WriteRegistryKey();
				LicenseValidator.DeActive();
			}
		}

	}
}
