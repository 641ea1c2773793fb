using System;
using System.Diagnostics;
using System.IO;
using System.Media;
using System.Threading;
using TELRINEX.Common.Logs;

namespace TELRINEX.Common.Clss
{
	public static class General
	{
		/// <summary>
		/// How long a popup stays open, in milliseconds.
		/// </summary>
		public const int CLOSE_TIMER_TICK = 3000;

		/// <summary>
		/// Decimals of the lengths that the dialogs show.
		/// </summary>
		public const int digitPrecision = 3;

		public const string HELP_URL = "https://www.telrinex.example/help";

		public static readonly string SOUND_SUCCESS_FILE = Path.Combine(Path.GetDirectoryName(typeof(General).Assembly.Location), "Resources", "success.wav");

		/// <summary>
		/// Plays the sound file unless the PlaySound setting is off. It plays on its own thread, so
		/// a sound device that hangs holds neither the caller nor the thread pool.
		/// </summary>
		public static void PlaySound(string file)
		{
			SettingInfo settings = TELRINEXSettings.ReadSettings();
			if (settings != null && !settings.PlaySound) return;
			new Thread(() =>
			{
				try
				{
					using (SoundPlayer player = new SoundPlayer(file))
					{
						player.PlaySync();
					}
				}
				catch (Exception e)
				{
					Log.WriteAsync("Sound not played: " + e.Message);
				}
			}) { IsBackground = true }.Start();
		}

		public static void HelpBrowser()
		{
			try
			{
				using (Process.Start(HELP_URL))
				{
				}
			}
			catch (Exception e)
			{
				Log.WriteAsync("Help not opened: " + e.Message);
			}
		}
	}
}
