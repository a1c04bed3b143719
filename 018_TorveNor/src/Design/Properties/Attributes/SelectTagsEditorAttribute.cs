/*
 * Names the select-tags editor. It sends the same two editor settings for every property.
 */
using System;
using System.Collections.Generic;

namespace TorveNor.Design.Properties.Attributes
{
    public class SelectTagsEditorAttribute : PropertyEditorDataProviderAttribute
	{
		public SelectTagsEditorAttribute(SelectStringEditorType editorType = SelectStringEditorType.DropdownList)
            : base("Silverdark.Editors.SelectTagsEditor, silverdark.editors, Version=1.0.0.0, Culture=neutral, PublicKeyToken=null", "SelectTagsEditor")
		{
		}

        #region Implementation of ISharedPropertyEditorAttribute

        /// <summary>
        /// Always sends IgnoreNulls true and LabelAtTop false, whatever the target or member.
        /// </summary>
        public override Dictionary<string, object> GetEditorData(object target, MemberInformation member)
        {
            Dictionary<String, Object> data = new Dictionary<string, object>();
            data["IgnoreNulls"] = true;
            data["LabelAtTop"] = false;
            return data;
        }

        #endregion

    }
}
