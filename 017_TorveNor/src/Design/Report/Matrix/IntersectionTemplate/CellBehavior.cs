using System.Runtime.Serialization;

namespace TorveNor.Design.Report.Matrix.IntersectionTemplate
{
	/// <summary>
	/// Determines the behavior of a cell when its contents are null.
	/// </summary>
	[DataContract]
	public enum CellBehavior
	{
		/// <summary>
		/// No special behavior
		/// </summary>
		[EnumMember] None,
        /// <summary>
        /// Automaticaly move the next cell up in order to occupy this space and only take up 1 cell
        /// </summary>
        [EnumMember] MoveBottomCellUp,
		/// <summary>
		///  Automatically move the next cell to the left in order to occupy the space and only take up 1 cell
		/// </summary>
		[EnumMember] MoveRightCellLeft,
	}
}
