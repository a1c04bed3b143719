using System.Runtime.Serialization;

namespace TorveNor.Design.Report.Matrix.IntersectionTemplate
{
	/// <summary>
	/// Determines how a table slot cell contents' are aligned horizontally (left/right) no the row.
	/// </summary>
	[DataContract]
	public enum TemplateHorizontalAlignment
	{
		/// <summary>
		/// Content is aligned against the left of the cell, letting empty space appear on the right
		/// </summary>
		[EnumMember] Left,
		/// <summary>
		/// Content is aligned horizontal center of the cell, with empty space appearing on the sides
		/// </summary>
		[EnumMember] Center,
		/// <summary>
		/// Content is aligned against the right of the cell, letting empty space appear in the left
		/// </summary>
		[EnumMember] Right,
		/// <summary>
		/// The content is stretched to fill the width of the cell.
		/// </summary>
		[EnumMember] Stretch
	}
}
