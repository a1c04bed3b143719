/*
 * Attaches a password text mode editor to a property. As a runtime-selectable editor, it reports
 * through GetForTypes that it applies only to string values.
 */
using System;

namespace TorveNor.Design.Properties.Attributes
{
    [RuntimeSelectablePropertyEditor]
    public class PasswordTextAttribute : PropertyEditorAttribute, IRuntimeSelectablePropertyEditor
    {
        public PasswordTextAttribute()
            : base("Silverdark.Editors.PasswordTextModeEditor,Silverdark.Editors, Version=1.0.0.0, Culture=neutral, PublicKeyToken=null", "PasswordTextModeEditor")
        {

        }

        public Type[] GetForTypes()
        {
            return new Type[] { typeof(string) };
        }
    }
}
