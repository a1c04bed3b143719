/*
 * Rich text view editor for string properties. GetEditorData passes only a height and a label
 * flag, with no mode or dialog settings. Its short MVC editor name is the same as the rich text
 * input editor's.
 */
using System;
using System.Collections.Generic;
using TorveNor.Utilities;

namespace TorveNor.Design.Properties.Attributes
{
    public class RichTextViewEditorAttribute : PropertyEditorDataProviderAttribute, IRuntimeSelectablePropertyEditor
    {
        /// <summary>
        /// The defaults of 0 and true apply unless the two-argument constructor sets both.
        /// </summary>
        private int height = 0;
        private bool showLabel = true;

        public RichTextViewEditorAttribute() : base("Silverdark.Editors.RichTextViewEditor,Silverdark.Editors, Version=1.0.0.0, Culture=neutral, PublicKeyToken=null", "RichTextInputEditor") { }


        public RichTextViewEditorAttribute(int height, bool showLabel) : this()
        {
            this.height = height;
            this.showLabel = showLabel;
        }

        public override Dictionary<string, object> GetEditorData(object target, MemberInformation member)
        {
            Dictionary<string,object> data=new Dictionary<string,object>();
            data["Height"] = height;
            data["ShowLabel"] = showLabel;      
            return data;
                
        }

        public Type[] GetForTypes()
        {
            return new[] { typeof(string) };
        }
    }
}
