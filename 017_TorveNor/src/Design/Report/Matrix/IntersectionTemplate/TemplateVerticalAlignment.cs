using System.Runtime.Serialization;

namespace TorveNor.Design.Report.Matrix.IntersectionTemplate
{
	/// <summary>
	/// Determines how a table slot cell contents' are aligned vertically (top/bottom) no the row.
	/// </summary>
	[DataContract]
	public enum TemplateVerticalAlignment
	{
		/// <summary>
		/// Content is aligned against the top of the cell, letting empty space appear on the bottom
		/// </summary>
		[EnumMember] Top,

		/// <summary>
		/// Content is aligned against the vertical center of the content, letting empty space appear on the top and bottom
		/// </summary>
		[EnumMember] Center,

		/// <summary>
		/// Content is aligned against the bottom of the content, letting empty space appear in the top
		/// </summary>
		[EnumMember] Bottom,

		/// <summary>
		/// The content is stretched to fill the height of the cell
		/// </summary>
		[EnumMember] Stretch
	}
}
