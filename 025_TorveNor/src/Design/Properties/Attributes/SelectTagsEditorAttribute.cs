/*
 * Binds tag properties, such as FormTagFacade.Tag, to the tag selection editor and gives the
 * editor two fixed display flags.
 */
using System.Collections.Generic;
using TorveNor.ServiceLayer.Utilities;

namespace TorveNor.Design.Properties.Attributes
{
    public class SelectTagsEditorAttribute : PropertyEditorDataProviderAttribute
    {
        public SelectTagsEditorAttribute(SelectStringEditorType editorType = SelectStringEditorType.DropdownList) : base("Silverdark.Editors.SelectTagsEditor, silverdark.editors, Version=1.0.0.0, Culture=neutral, PublicKeyToken=null", "SelectTagsEditor") { }
        
        /// <summary>
        /// Returns the same two flags on every call, IgnoreNulls true and LabelAtTop false,
        /// whatever the target or member.
        /// </summary>
        public override Dictionary<string, object> GetEditorData(object target, MemberInformation member)
        {
            Dictionary<string, object> data = new Dictionary<string, object>();
            data["IgnoreNulls"] = true;
            data["LabelAtTop"] = false;
            return data;
        }
    }
}
