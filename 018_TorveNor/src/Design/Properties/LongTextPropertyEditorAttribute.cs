using System;

namespace TorveNor.Design.Properties
{
    /// <summary>
    /// A property editor attribute that specifies that the LongTextEditor should be used.
    /// </summary>
    [RuntimeSelectablePropertyEditor]
    public class LongTextPropertyEditorAttribute : PropertyEditorAttribute, IRuntimeSelectablePropertyEditor
    {
        /// <summary>
        /// Creates an attribute instance.
        /// </summary>
        public LongTextPropertyEditorAttribute() : base("Silverdark.Editors.LongTextEditor,Silverdark.Editors, Version=1.0.0.0, Culture=neutral, PublicKeyToken=null", "LongTextEditor", 100d)
        {
        }

        /// <summary>
        /// Creates an attribute instance with the given height.
        /// </summary>
        public LongTextPropertyEditorAttribute(double height) : base("Silverdark.Editors.LongTextEditor,Silverdark.Editors, Version=1.0.0.0, Culture=neutral, PublicKeyToken=null", "LongTextEditor", height)
        {
        }

        /// <summary>
        /// Creates an attribute instance with the given height.
        /// </summary>
        public LongTextPropertyEditorAttribute(int height) : base("Silverdark.Editors.LongTextEditor,Silverdark.Editors, Version=1.0.0.0, Culture=neutral, PublicKeyToken=null", "LongTextEditor", (double)height)
        {
        }

        /// <summary>
        /// Returns the accepted types.
        /// </summary>
        /// <returns></returns>
        public Type[] GetForTypes()
        {
            // This attribute is offered at run time only for string properties.
            return new[] {typeof (string)};
        }
    }
}
