/*
 * Names the rich text input editor for string properties. It sends a mode, a dialog flag and a
 * height to the editor as data. Each constructor chains to the parameterless one, which supplies
 * the editor names, and then overwrites some of the defaults.
 */
using System;
using System.Collections.Generic;

namespace TorveNor.Design.Properties.Attributes
{
    [RuntimeSelectablePropertyEditor]
    public class RichTextInputEditorAttribute : PropertyEditorDataProviderAttribute, IRuntimeSelectablePropertyEditor
    {
        /// <summary>
        /// Left at the enum's default value unless the three-argument constructor sets it.
        /// </summary>
        private RichTextEditorMode mode;
        private bool useDialog = false;
        /// <summary>
        /// Default editor height; the constructor overloads keep it at 150 unless a height is
        /// passed.
        /// </summary>
        private int height = 150;
        
        public RichTextInputEditorAttribute()
            : base("Silverdark.Editors.RichTextInputEditor,Silverdark.Editors, Version=1.0.0.0, Culture=neutral, PublicKeyToken=null", "RichTextInputEditor")
        {
        }

        public RichTextInputEditorAttribute(RichTextEditorMode mode, bool useDialog = false, int height = 150)
            : this()
        {
            this.mode = mode;
            this.useDialog = useDialog;
            this.height = height;
        }

        public RichTextInputEditorAttribute(bool useDialog)
            : this()
        {
            this.useDialog = useDialog;
        }

        public RichTextInputEditorAttribute(int height)
            : this()
        {
            this.height = height;
        }

        /// <summary>
        /// Builds a new dictionary and does not use the base data, the target or the member. The
        /// mode is sent as its enum name string.
        /// </summary>
        public override Dictionary<string, object> GetEditorData(object target, MemberInformation member)
        {
            Dictionary<String, Object> data = new Dictionary<string, object>();
            data["UseDialog"] = this.useDialog;
            data["Height"] = this.height;
            data["RichTextEditorMode"] = this.mode.ToString();
            return data;
        }

        public Type[] GetForTypes()
        {
            return new Type[] { typeof(string) };
        }
    }
}
