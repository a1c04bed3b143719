/*
 * Property editor attribute that names its editor by a type string and a short name passed to the
 * base constructor, and reports DateTime as the only type it serves.
 */
using System;

namespace TorveNor.Design.Properties.Attributes
{
    /// <summary>
    /// Applies the TimePicker editor for DateTime.
    /// </summary>
    [RuntimeSelectablePropertyEditor]
    public class TimePickerEditorAttribute : PropertyEditorAttribute, IRuntimeSelectablePropertyEditor
    {

        public TimePickerEditorAttribute()
            :base("Silverdark.Editors.TimePickerEditor,Silverdark.Editors, Version=1.0.0.0, Culture=neutral, PublicKeyToken=null", "TimePickerEditor")
        {

        }

        #region IRuntimeSelectablePropertyEditor Members

        public Type[] GetForTypes()
        {
            return new Type[] { typeof(DateTime) };
        }

        #endregion
    }
}
