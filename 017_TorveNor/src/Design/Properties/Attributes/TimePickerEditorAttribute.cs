/*
 * Registers a time picker editor, by client type name and view name, as selectable at run time for
 * DateTime properties.
 */
using System;

namespace TorveNor.Design.Properties.Attributes
{
	[RuntimeSelectablePropertyEditor]
	public class TimePickerEditorAttribute : PropertyEditorAttribute, IRuntimeSelectablePropertyEditor
	{
		public TimePickerEditorAttribute() : base("Silverdark.Editors.TimePickerEditor,Silverdark.Editors, Version=1.0.0.0, Culture=neutral, PublicKeyToken=null", "TimePickerEditor")
		{

		}

		public Type[] GetForTypes()
		{
			return new Type[] { typeof(DateTime) };
		}
	}
}
