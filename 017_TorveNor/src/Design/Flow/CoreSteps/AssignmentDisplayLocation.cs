/*
 * Placements for displaying an assignment: maximized, centered, or one of five corner or edge
 * positions, each with a readable Description label.
 */
using TorveNor.ServiceLayer;
using System.ComponentModel;

namespace TorveNor.Design.Flow.CoreSteps
{
	public enum AssignmentDisplayLocation
	{
		[Description("Maximized")]
		Maximized,
		[Description("Center")]
		Center,
		[Description("Top Left")]
		TopLeft,
		[Description("Top Center")]
		TopCenter,
		[Description("Top Right")]
		TopRight,
		[Description("Bottom Left")]
		BottomLeft,
		[Description("Bottom Right")]
		BottomRight
	}
}
