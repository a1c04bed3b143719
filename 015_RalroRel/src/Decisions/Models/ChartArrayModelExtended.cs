namespace Decisions.Models
{
	/// <summary>
	/// A chart request that also asks for small values to be grouped into one "Other" item and for
	/// long labels to be shortened.
	/// </summary>
	public class ChartArrayModelExtended
	{
		public ChartArrayModel chartArrayModel { get; set; }

		/// <summary>
		/// Number of largest values kept; the rest are summed into "Other".
		/// </summary>
		public int GroupOverX { get; set; }

		public int ShortenLabelsAt { get; set; }
	}
}
