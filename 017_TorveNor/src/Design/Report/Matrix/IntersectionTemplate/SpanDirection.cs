using System.Runtime.Serialization;

namespace TorveNor.Design.Report.Matrix.IntersectionTemplate
{
	/// <summary>
	/// Used to tell the SpanBehaviour which direction to expand in.
	/// </summary>
	[DataContract]
	public enum SpanDirection
	{
		/// <summary>
		/// Expand across columns
		/// </summary>
		[EnumMember] Horizontal,
		/// <summary>
		/// Expand down rows
		/// </summary>
		[EnumMember] Vertical
	}
}
