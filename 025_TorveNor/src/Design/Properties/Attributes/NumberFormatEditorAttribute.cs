using System;

namespace TorveNor.Design.Properties.Attributes
{
    /// <summary>
    /// UI for defining the format string for an integer or real number
    /// </summary>
    public sealed class NumberFormatEditorAttribute : PropertyEditorAttribute
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="NumberFormatEditorAttribute"/> class.
        /// </summary>
        public NumberFormatEditorAttribute() : base("Silverdark.Editors.NumberFormatEditor,Silverdark.Editors, Version=1.0.0.0, Culture=neutral, PublicKeyToken=null", "NumberFormatEditor")
        {
        }
    }
}
