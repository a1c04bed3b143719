/*
 * Sealed attribute that names the number format editor, in both its desktop and its MVC form, for
 * the marked property.
 */
using System;

namespace TorveNor.Design.Properties.Attributes
{
    public sealed class NumberFormatEditorAttribute : PropertyEditorAttribute
    {
        public NumberFormatEditorAttribute()
            : base("Silverdark.Editors.NumberFormatEditor,Silverdark.Editors, Version=1.0.0.0, Culture=neutral, PublicKeyToken=null", "NumberFormatEditor")
        {

        }
    }
}
