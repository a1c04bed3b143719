using System;

namespace TorveNor.Design.Properties.Attributes
{
    /// <summary>
    /// UI for defining a .Net String.Format string 
    /// </summary>
    public sealed class StringFormatEditorAttribute : PropertyEditorAttribute
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="StringFormatEditorAttribute"/> class.
        /// </summary>
        public StringFormatEditorAttribute() : base("Silverdark.Editors.StringFormatEditor,Silverdark.Editors, Version=1.0.0.0, Culture=neutral, PublicKeyToken=null")
        {
        }
    }
}
