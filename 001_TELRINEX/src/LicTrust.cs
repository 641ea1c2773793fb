using System.Xml.Serialization;

namespace TELRINEX
{
	/// <summary>
	/// The GarviTor licence file: its version on the third line, then one License element per
	/// licence, of which the one marked active is used.
	/// </summary>
	[XmlRoot("LicTrust")]
	public class LicTrust
	{
		public string version { get; set; }

		[XmlElement("License")]
		public LicTrustLicense[] License { get; set; }
	}

	public class LicTrustLicense
	{
		[XmlAttribute]
		public string active { get; set; }

		[XmlAttribute]
		public string signc14n { get; set; }

		[XmlAttribute]
		public string encryption { get; set; }

		public string App { get; set; }

		public string AppVersion { get; set; }

		public string LicenseType { get; set; }

		public string CpuHash { get; set; }

		public string DongleHash { get; set; }

		public string SerialNumber { get; set; }

		public string Customer { get; set; }

		public string CompanyName { get; set; }

		public string PluginID { get; set; }

		public string Date { get; set; }

		public string ValidFrom { get; set; }

		public string ValidTo { get; set; }
	}
}
