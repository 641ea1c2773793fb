using System;
using System.IO;
using System.Xml.Serialization;
using TELRINEX.Common.Logs;

namespace TELRINEX.Common.Clss
{
	/// <summary>
	/// XML reading and writing of the licence, interface, settings and statistics files.
	/// </summary>
	public static class Serializer
	{
		public static T Deserialize<T>(string xml)
		{
			using (StringReader reader = new StringReader(xml))
			{
				return (T)new XmlSerializer(typeof(T)).Deserialize(reader);
			}
		}

		/// <summary>
		/// The object in the XML file; null when there is no file or it can't be read.
		/// </summary>
		public static T ReadFile<T>(string file) where T : class
		{
			if (!File.Exists(file)) return null;
			try
			{
				return Deserialize<T>(File.ReadAllText(file));
			}
			catch (Exception e)
			{
				Log.WriteAsync(e);
				return null;
			}
		}

		public static void WriteFile<T>(string file, T value)
		{
			File.WriteAllText(file, Serialize(value));
		}

		public static string Serialize<T>(T value)
		{
			using (StringWriter writer = new StringWriter())
			{
				new XmlSerializer(typeof(T)).Serialize(writer, value);
				return writer.ToString();
			}
		}
	}
}
