using System.Runtime.Serialization;

namespace TorveNor.Design.Report.Matrix.IntersectionTemplate
{
	/// <summary>
	/// This class determines the behavior of a table slot when it's contents are null.
	/// For example if you want a column to disappear when it's empty, select CollapseWhenNull.
	/// </summary>
	[DataContract]
	public enum TableSlotBehavior
	{
		/// <summary>
		/// No special behavior
		/// </summary>
		[EnumMember] None,
		/// <summary>
		/// Hide the column if it is empty
		/// </summary>
		[EnumMember] CollapseWhenNull
	}
}
