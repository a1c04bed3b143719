/*
 * Names the time picker editor. GetForTypes offers it at runtime only for DateTime properties.
 */
using System;

namespace TorveNor.Design.Properties.Attributes
{
    [RuntimeSelectablePropertyEditor]
    public class TimePickerEditorAttribute : PropertyEditorAttribute, IRuntimeSelectablePropertyEditor
    {
        public TimePickerEditorAttribute()
            : base("Silverdark.Editors.TimePickerEditor,Silverdark.Editors, Version=1.0.0.0, Culture=neutral, PublicKeyToken=null", "TimePickerEditor")
        {

        }

        public System.Type[] GetForTypes()
        {
            return new System.Type[] { typeof(DateTime) };
        }
    }
}
