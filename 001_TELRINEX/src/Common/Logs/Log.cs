/*
 * Appends log lines synchronously under a lock, or from the thread pool through WriteAsync. An
 * IOException while appending drops that line without notice.
 */
using System;
using System.IO;
using System.Threading.Tasks;
using TELRINEX.Common.Clss;

namespace TELRINEX.Common.Logs
{
	/// <summary>
	/// Appends time-stamped lines to the plug-in's log file in the application-data folder.
	/// </summary>
	public static class Log
	{
		/// <summary>
		/// A mutable public field that is read on every write, so a change takes effect from the
		/// next line.
		/// </summary>
		public static string LOG_FILE_NAME = "TELRINEX.log";

		private static readonly object sync = new object();

		public static string GetLogFilename()
		{
			return Path.Combine(PluginInfo.getDataFolder(), LOG_FILE_NAME);
		}

		public static void Write(string text)
		{
			try
			{
				lock (sync)
				{
					File.AppendAllText(GetLogFilename(), DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff ") + text + Environment.NewLine);
				}
			}
			catch (IOException)
			{
			}
		}

		public static void Write(Exception e)
		{
			Write(e.ToString());
		}

		public static Task WriteAsync(string text)
		{
			return Task.Run(() => Write(text));
		}

		public static Task WriteAsync(Exception e)
		{
			return WriteAsync(e.ToString());
		}
	}
}
