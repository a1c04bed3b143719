/*
 * Offers a drop-down editor whose options are the tags the tagging service returns for the current
 * user context, each used as both value and label. It also adds two display flags to the base
 * editor data.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TorveNor.Design.Properties.Attributes;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.ServiceLayer.Services.Tagging;
using TorveNor.ServiceLayer.Services.ContextData;

namespace TorveNor.Design.Properties.Attributes
{
    public class SelectTagsEditorAttribute : DropDownEditorAttribute
    {
        public override DataPair[] GetDropDownOptions(object target, MemberInformation member)
        {
            // Tags are fetched on each call, so the options follow the user context at the moment
            // they are requested.
            return TaggingService.Instance.GetAllTags(UserContextHolder.GetCurrent()).Select(tag => new DataPair(tag, tag)).ToArray();
        }

        public SelectTagsEditorAttribute() : base("Silverdark.Editors.SelectTagsEditor, silverdark.editors, Version=1.0.0.0, Culture=neutral, PublicKeyToken=null", "SelectTagsEditor")
        {
        }

        public override Dictionary<string, object> GetEditorData(object target, MemberInformation member)
        {
            // Copies the base data so the base's dictionary is left untouched, then sets
            // IgnoreNulls and LabelAtTop, overwriting any base values for those keys.
            return new Dictionary<string, object>(base.GetEditorData(target, member))
            {
                ["IgnoreNulls"] = true,
                ["LabelAtTop"] = false
            };
        }

        public SelectTagsEditorAttribute(SelectStringEditorType editorType = SelectStringEditorType.DropdownList)
            : base("Silverdark.Editors.SelectTagsEditor, silverdark.editors, Version=1.0.0.0, Culture=neutral, PublicKeyToken=null", "SelectTagsEditor")
        {
        }
    }
}
