using System.Collections.ObjectModel;

namespace TELRINEX.Common.Interface
{
	/// <summary>
	/// One node of the browser's tree: the elements received of one type.
	/// </summary>
	public class ObleRaItem
	{
		public string Type { get; set; }

		public ObservableCollection<LSEElement> Elements { get; } = new ObservableCollection<LSEElement>();
	}

	public class ObleRaItems : ObservableCollection<ObleRaItem>
	{
	}
}
