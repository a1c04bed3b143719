/*
 * Binds a property to the form data picker editor by an assembly-qualified and a short editor
 * name. GetEditorData ignores its arguments and returns a new empty dictionary on each call.
 */
using System;
using System.Collections.Generic;
using TorveNor.Utilities;

namespace TorveNor.Design.Properties.Attributes
{
    public class FormDataPickerEditorAttribute : PropertyEditorDataProviderAttribute
    {
        public FormDataPickerEditorAttribute():base("Silverdark.Designers.Forms.Editors.FormDataPickerEditor, silverdark.designer, Version=1.0.0.0, Culture=neutral, PublicKeyToken=null", "FormDataPickerEditor") {}

        public override Dictionary<string, object> GetEditorData(object target, MemberInformation member) {
            return new Dictionary<string, object>();
        }
    }
}
