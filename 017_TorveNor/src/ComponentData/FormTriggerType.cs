/*
 * Form trigger kinds, each carrying a System.ComponentModel Description attribute with its display
 * text, such as "Stopped Typing" for StoppedTyping and "Row Added" for RowAdded.
 */
using System.ComponentModel;

namespace TorveNor.ComponentData
{
	public enum FormTriggerType
	{
		[Description("Click")]
		Click,
		[Description("Clear")]
		Clear,
		[Description("Exit")]
		Exit,
		[Description("Enter")]
		Enter,
		[Description("Stopped Typing")]
		StoppedTyping,
		[Description("Value Changed")]
		ValueChanged,
		[Description("Selection Changed")]
		SelectionChanged,
		[Description("Row Added")]
		RowAdded,
		[Description("Row Removed")]
		RowRemoved,
		[Description("Tab Changed")]
		TabChanged,
		[Description("Event")]
		Event
	}
}
