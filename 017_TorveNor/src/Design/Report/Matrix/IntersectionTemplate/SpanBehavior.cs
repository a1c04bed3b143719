using System.Runtime.Serialization;

namespace TorveNor.Design.Report.Matrix.IntersectionTemplate
{
	/// <summary>
	/// Behaviour to use when a cell is expanding across multiple slots in a table
	/// </summary>
	[DataContract]
	public enum SpanBehavior
	{
		/// <summary>
		/// No special behaviour
		/// </summary>
		[EnumMember] None,

		/// <summary>
		/// Table slots will expand across any cells in the adjoining column or row that are available
		/// </summary>
		[EnumMember] AllFreeCells,

		/// <summary>
		/// Table slots will expand across all cells in the adjoining column or row
		/// </summary>
		[EnumMember] AllCells,

		/// <summary>
		///  Table slots will expand across the number of row or columns specified in the ColumnSpan and RowSpan properties
		/// </summary>
		[EnumMember] Specified
	}
}
