/*
 * XML shape of the update server's package list, with one Package element per available plug-in
 * version.
 */
using System.Xml.Serialization;

namespace TELRINEX.Common.Clss.Packages
{
	/// <summary>
	/// The package list on the update server.
	/// </summary>
	[XmlRoot("LSEPackages")]
	public class LSEPackages
	{
		[XmlElement("Package")]
		public LSEPackage[] Package { get; set; }
	}

	public class LSEPackage
	{
		[XmlAttribute]
		public string plugin { get; set; }

		[XmlAttribute]
		public string version { get; set; }

		[XmlAttribute]
		public string url { get; set; }

		/// <summary>
		/// The element's own text, not an attribute, holds the release notes.
		/// </summary>
		[XmlText]
		public string notes { get; set; }
	}
}
