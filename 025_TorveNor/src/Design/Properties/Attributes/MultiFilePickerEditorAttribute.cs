/*
 * Binds a property to the multi-file picker editor through its assembly-qualified type name and
 * its short MVC editor name.
 */
using System;
using TorveNor.Utilities.ErrorHandling;
using System.Web;

namespace TorveNor.Design.Properties.Attributes
{
    public class MultiFilePickerEditorAttribute: PropertyEditorAttribute
    {
        public MultiFilePickerEditorAttribute()
            : base("Silverdark.Editors.MultiFilePickerEditor,Silverdark.Editors, Version=1.0.0.0, Culture=neutral, PublicKeyToken=null", "MultiFilePickerEditor") { }
    }
}
