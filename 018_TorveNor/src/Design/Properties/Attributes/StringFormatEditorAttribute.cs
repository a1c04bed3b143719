/*
 * Sealed attribute that names only the desktop string format editor; no MVC editor name is given.
 */
using System;

namespace TorveNor.Design.Properties.Attributes
{
    public sealed class StringFormatEditorAttribute : PropertyEditorAttribute
    {
        public StringFormatEditorAttribute()
            : base("Silverdark.Editors.StringFormatEditor,Silverdark.Editors, Version=1.0.0.0, Culture=neutral, PublicKeyToken=null")
        {

        }
    }
}
