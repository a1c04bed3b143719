using System.Runtime.Serialization;


namespace TorveNor.Design.Report.Matrix.IntersectionTemplate
{
	/// <summary>
	/// The dimension type to use when rendering a table slot.
	/// </summary>
	[DataContract]
	public enum LengthType
	{
		/// <summary>
		/// The dimension is calculated automatically based on the size of the children
		/// </summary>
		[EnumMember] Auto,

		/// <summary>
		/// The dimension is specified in pixels
		/// </summary>
		[EnumMember] Pixel,

		/// <summary>
		/// The dimension is specified as a percentage of the available space
		/// </summary>
		[EnumMember] Percentage
	}
}
