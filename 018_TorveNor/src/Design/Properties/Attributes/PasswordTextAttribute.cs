/*
 * Names the password text mode editor for the property. GetForTypes offers it at runtime only for
 * string properties.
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
