/*
 * Only names the designer element view editor, by its assembly-qualified type and its short name,
 * and adds no editor data.
 */
using System;
using TorveNor.Design.Properties;

namespace TorveNor.Design.Properties.Attributes
{
    public class DesignerElementViewAttribute : PropertyEditorAttribute
    {
        public DesignerElementViewAttribute() : base("Silverdark.Editors.DesignerElementViewEditor,Silverdark.Editors, Version=1.0.0.0, Culture=neutral, PublicKeyToken=null", "DesignerElementViewEditor") { }
    }
}
