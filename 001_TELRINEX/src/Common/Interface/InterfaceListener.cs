using System;
using System.ComponentModel;
using System.IO;
using System.Threading;
using TELRINEX.Common.Clss;
using TELRINEX.Common.Logs;

namespace TELRINEX.Common.Interface
{
	/// <summary>
	/// Watches the interface file named by the settings and reads each change once: a point
	/// element is a pick, any other element a new element for the browser.
	/// </summary>
	public static class InterfaceListener
	{
		public static event Action<string, LSEElement> OnPointPicked;

		public static event Action<LSEElement> OnNewElement;

		public static decimal LSE_VERSION { get; private set; }

		/// <summary>
		/// When set, events are raised on its thread.
		/// </summary>
		public static ISynchronizeInvoke SynchronizingObject { get; set; }

		private static FileSystemWatcher watcher;

		private static string lastContent;

		private static readonly object sync = new object();

		public static void Start()
		{
			Stop(true);
			string path = TELRINEXSettings.ReadSettings()?.InterfacePath;
			if (string.IsNullOrEmpty(path))
			{
				Log.WriteAsync("No interface file is set, the listener is not started");
				return;
			}
			try
			{
				string file = Path.GetFullPath(path);
				lastContent = File.Exists(file) ? File.ReadAllText(file) : null;
				watcher = new FileSystemWatcher(Path.GetDirectoryName(file), Path.GetFileName(file));
				watcher.Changed += (sender, e) => Read(file);
				watcher.Created += (sender, e) => Read(file);
				watcher.Renamed += (sender, e) => Read(file);
				watcher.EnableRaisingEvents = true;
				Log.WriteAsync("Interface listener started on " + file);
			}
			catch (Exception e)
			{
				Log.WriteAsync(e);
			}
		}

		/// <summary>
		/// Ends the watching; dispose also releases the watcher.
		/// </summary>
		public static void Stop(bool dispose)
		{
			if (watcher == null) return;
			watcher.EnableRaisingEvents = false;
			if (dispose)
			{
				watcher.Dispose();
				watcher = null;
			}
		}

		private static void Read(string file)
		{
			try
			{
				LSE lse;
				lock (sync)
				{
					string content = ReadShared(file);
					if (string.IsNullOrWhiteSpace(content) || content == lastContent) return;
					lastContent = content;
					lse = Serializer.Deserialize<LSE>(content);
				}
				LSE_VERSION = lse.version;
				foreach (LSEElement element in lse.Element ?? new LSEElement[0])
				{
					if (element.type == "point")
						Raise(OnPointPicked, element.Geometry.Point3d[0].Value, element);
					else
						Raise(OnNewElement, element);
				}
			}
			catch (Exception e)
			{
				Log.WriteAsync(e);
			}
		}

		/// <summary>
		/// The viewer may still hold the file open: a read that fails is tried again shortly.
		/// </summary>
		private static string ReadShared(string file)
		{
			for (int i = 0; ; i++)
			{
				try
				{
					using (FileStream stream = new FileStream(file, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
					using (StreamReader reader = new StreamReader(stream))
					{
						return reader.ReadToEnd();
					}
				}
				catch (IOException) when (i < 10)
				{
					Thread.Sleep(50);
				}
			}
		}

		private static void Raise(Delegate handler, params object[] args)
		{
			if (handler == null) return;
			if (SynchronizingObject is System.Windows.Forms.Control control && !control.IsHandleCreated) SynchronizingObject = null;
			if (SynchronizingObject != null && SynchronizingObject.InvokeRequired)
				SynchronizingObject.Invoke(handler, args);
			else
				handler.DynamicInvoke(args);
		}
	}
}
