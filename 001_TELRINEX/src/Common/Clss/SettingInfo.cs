namespace TELRINEX.Common.Clss
{
	/// <summary>
	/// The options that the Options dialog saves.
	/// </summary>
	public class SettingInfo
	{
		public string Language { get; set; } = "English";

		public string InterfacePath { get; set; } = "";

		public bool ObleRaProtocol { get; set; }

		public bool PlaySound { get; set; } = true;

		public bool BuildUCSOption { get; set; } = true;

		public bool ImportAsDwg { get; set; } = true;
	}
}
