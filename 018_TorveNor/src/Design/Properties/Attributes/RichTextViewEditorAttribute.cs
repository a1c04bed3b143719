using System;
using System.Collections.Generic;

namespace TorveNor.Design.Properties.Attributes
{
    /// <summary>
    /// Names the rich text view editor for string properties. It sends a height, which defaults to
    /// 0, and a show-label flag, which defaults to true.
    /// </summary>
    public class RichTextViewEditorAttribute : PropertyEditorDataProviderAttribute, IRuntimeSelectablePropertyEditor
    {
        private int height = 0;
        private bool showLabel = true;

        public RichTextViewEditorAttribute()
            : base("Silverdark.Editors.RichTextViewEditor,Silverdark.Editors, Version=1.0.0.0, Culture=neutral, PublicKeyToken=null", "RichTextInputEditor")
        {
        }

        public RichTextViewEditorAttribute(int height, bool showLabel) : this()
        {
            this.height = height;
            this.showLabel = showLabel;
        }

        /// <summary>
        /// Builds a new dictionary from the two fields only; the target and member are not used.
        /// </summary>
        public override Dictionary<string, object> GetEditorData(object target, MemberInformation member)
        {
            Dictionary<String, Object> data = new Dictionary<string, object>();
            data["Height"] = this.height;
            data["ShowLabel"] = this.showLabel;
            return data;
        }

        public Type[] GetForTypes()
        {
            return new Type[] { typeof(string) };
        }
    }
}
