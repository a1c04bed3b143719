/*
 * Runtime-selectable editor that shows string properties through the password text mode editor;
 * GetForTypes limits it to string.
 */
using System;
using TorveNor.Utilities;

namespace TorveNor.Design.Properties.Attributes
{
    [RuntimeSelectablePropertyEditor]
    public class PasswordTextAttribute : PropertyEditorAttribute, IRuntimeSelectablePropertyEditor
    {
        public PasswordTextAttribute() : base("Silverdark.Editors.PasswordTextModeEditor,Silverdark.Editors, Version=1.0.0.0, Culture=neutral, PublicKeyToken=null", "PasswordTextModeEditor") { }

        public Type[] GetForTypes()
        {
            return new [] { typeof(string)};
        }
    }
}
