using System.Runtime.Serialization;

namespace TorveNor.Design.Report.Matrix.IntersectionTemplate
{
	/// <summary>
	/// How the table slot is rendered
	/// </summary>
	[DataContract]
	public enum CellOrientation
	{
		/// <summary>
		/// Smaller cells appear behind + cells appear next to each other
		/// </summary>
		[EnumMember] Horizontal,
		/// <summary>
		/// Smaller cells appear above and + cells appear ontop of each other
		/// </summary>
		[EnumMember] Vertical,
	}
}
