/*
 * Attaches a form data picker editor to a property and passes two flags to that editor. The editor
 * is named both by an assembly-qualified type name and by a short editor name. The constructor
 * sets the flags once, and GetEditorData reads them back on each call.
 */
using System;
using System.Collections.Generic;
using TorveNor.Design.Properties.Attributes;

namespace TorveNor.Design.Properties.Attributes
{
    public class FormDataPickerEditorAttribute : PropertyEditorDataProviderAttribute
    {
        private bool isReadOnly;
        private bool allowAdhoc;

        public FormDataPickerEditorAttribute(bool isReadOnly = false, bool allowAdhoc = true):
            base("Silverdark.Designers.Forms.Editors.FormDataPickerEditor, silverdark.designer, Version=1.0.0.0, Culture=neutral, PublicKeyToken=null",
            "FormDataPickerEditor")
        {   
            this.isReadOnly = isReadOnly;
            this.allowAdhoc = allowAdhoc;
        }

        /// <summary>
        /// Target and member are ignored; the dictionary holds the "isReadOnly" and "allowAdhoc"
        /// flags.
        /// </summary>
        public override Dictionary<string, object> GetEditorData(object target, MemberInformation member)
        {
            return new Dictionary<string, object>
            {
                { "isReadOnly", this.isReadOnly },
                { "allowAdhoc", this.allowAdhoc }
            };
        }

        /// <summary>
        /// Given no arguments, C# picks this constructor over the one with optional parameters.
        /// Here allowAdhoc stays false, not the true default the other constructor gives.
        /// </summary>
        public FormDataPickerEditorAttribute():base("Silverdark.Designers.Forms.Editors.FormDataPickerEditor, silverdark.designer, Version=1.0.0.0, Culture=neutral, PublicKeyToken=null", "FormDataPickerEditor") {}
    }
}
