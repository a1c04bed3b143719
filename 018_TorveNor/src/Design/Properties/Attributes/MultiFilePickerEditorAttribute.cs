/*
 * Names the multi-file picker editor, in both its desktop and its MVC form, for the marked
 * property.
 */
using System;

namespace TorveNor.Design.Properties.Attributes
{
    public class MultiFilePickerEditorAttribute : PropertyEditorAttribute
    {
        public MultiFilePickerEditorAttribute()
            : base("Silverdark.Editors.MultiFilePickerEditor,Silverdark.Editors, Version=1.0.0.0, Culture=neutral, PublicKeyToken=null", "MultiFilePickerEditor")
        {

        }
    }
}
