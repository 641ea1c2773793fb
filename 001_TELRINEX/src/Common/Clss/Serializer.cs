using System.IO;
using System.Xml.Serialization;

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
