/*
 * Selects the document picker editor and passes it the allowed document types under the key
 * documentTypes.
 */
using System;
using System.Collections.Generic;
using TorveNor.Design.Properties;

namespace TorveNor.Design.Properties.Attributes
{
    public class DocumentPickerEditorAttribute : PropertyEditorDataProviderAttribute
    {
        public DocumentPickerEditorAttribute() : base("Silverdark.Editors.DocumentPickerEditor,Silverdark.Editors, Version=1.0.0.0, Culture=neutral, PublicKeyToken=null", "DocumentPickerEditor") { }
        /// <summary>
        /// A call with no arguments binds to the parameterless constructor instead, so
        /// DocumentTypes stays null.
        /// </summary>
        public DocumentPickerEditorAttribute(params string[] documentTypes) : this()
        {
            this.DocumentTypes = documentTypes;
        }

        public string[] DocumentTypes { get; set; }

        public override Dictionary<string, object> GetEditorData(object target, MemberInformation member)
        {
            Dictionary<string, object> data = new Dictionary<string, object>();
            // A null list is sent as an empty array, so the editor always receives an array.
            data["documentTypes"] = this.DocumentTypes ?? new string[0];
            return data;
        }
    }
}
