using System;
using System.Collections.Generic;
using TorveNor;

using TorveNor.Design.Properties;

namespace TorveNor.Design.Flow
{
    /// <summary>
    /// Attaches the merge-text editor to a property and passes the allowFormatting flag to it.
    /// </summary>
    public sealed class FlowTextMergeEditorAttribute : PropertyEditorDataProviderAttribute
    {
        /// <summary>
        /// Used to hide the allow formatting option or force it true or false
        /// </summary>
        public bool AllowFormatting
        {
            get;
            private set;
        }

        public FlowTextMergeEditorAttribute() : base("Silverdark.Designers.Common.Mapping.MergeTextEditor, silverdark.designer, Version=1.0.0.0, Culture=neutral, PublicKeyToken=null", "MergeTextEditor")
        {
            // Formatting is allowed unless the other constructor says otherwise.
            this.AllowFormatting = true;
        }
        public FlowTextMergeEditorAttribute(bool allowFormatting = true, bool isMultiLine = false) : this()
        {
            this.AllowFormatting = allowFormatting;
            this.IsMultiLine = isMultiLine;
        }

        /// <summary>
        /// Whether the editor takes text of several lines.
        /// </summary>
        public bool IsMultiLine
        {
            get;
            private set;
        }

        /// <summary>
        /// Ignores target and member. The result holds the keys "allowFormatting" and "isMultiLine".
        /// </summary>
        public override Dictionary<string, object> GetEditorData(object target, MemberInformation member)
        {
            Dictionary<string, object> dictionary = new Dictionary<string, object>();
            dictionary["allowFormatting"] = this.AllowFormatting;
            dictionary["isMultiLine"] = this.IsMultiLine;
            return dictionary;
        }
    }
}
