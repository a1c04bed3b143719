/*
 * Whether a picker shows visible or all entities; Description holds the display labels.
 */
using System.ComponentModel;
using TorveNor.Design;

namespace TorveNor.Design.Properties.Attributes
{
	public enum PickerEntityVisibility
	{
		[Description("Visible Entities")]
		Visible,
		[Description("All Entities")]
		All
	}
}
