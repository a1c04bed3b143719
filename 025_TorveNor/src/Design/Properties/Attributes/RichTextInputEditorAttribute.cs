/*
 * Runtime-selectable rich text editor for string properties. The constructors set an editor mode,
 * whether a dialog is used and a height. GetEditorData sends those three values to the editor
 * whatever the target or member.
 */
using System;
using System.Collections.Generic;
using TorveNor.Utilities;

namespace TorveNor.Design.Properties.Attributes
{
    [RuntimeSelectablePropertyEditor]
    public class RichTextInputEditorAttribute : PropertyEditorDataProviderAttribute, IRuntimeSelectablePropertyEditor
    {
        RichTextEditorMode mode;
        bool useDialog = false;
        /// <summary>
        /// These defaults hold when a constructor leaves them alone: mode keeps the enum's default
        /// value, no dialog is used and the height is 150.
        /// </summary>
        int height = 150;
        
        public RichTextInputEditorAttribute() : base("Silverdark.Editors.RichTextInputEditor,Silverdark.Editors, Version=1.0.0.0, Culture=neutral, PublicKeyToken=null", "RichTextInputEditor") { }
        
        public RichTextInputEditorAttribute(RichTextEditorMode mode, bool useDialog = false, int height = 150) : this() 
        {
            this.mode = mode;
            this.useDialog = useDialog;
            this.height = height;
        }
        
        public RichTextInputEditorAttribute(bool useDialog) : this()
        {
            this.useDialog = useDialog;
        }
        
        public RichTextInputEditorAttribute(int height) : this()
        {
            this.height = height;
        }

        public override Dictionary<string, object> GetEditorData(object target, MemberInformation member)
        {
            Dictionary<string, object> data = new Dictionary<string, object>();
            data["UseDialog"] = useDialog;
            data["Height"] = height;
            // Sent as the enum member's name, not its number.
            data["RichTextEditorMode"] = mode.ToString();
            return data;
        }

        public Type[] GetForTypes()
        {
            return new [] { typeof(string) };
        }
    }
}
