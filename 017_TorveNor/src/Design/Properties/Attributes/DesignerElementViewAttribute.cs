/*
 * Attribute that names a designer element view editor for a property, giving the base attribute an
 * assembly-qualified type name and a short name.
 */
using System;

namespace TorveNor.Design.Properties.Attributes
{
    public class DesignerElementViewAttribute : PropertyEditorAttribute
    {
        public DesignerElementViewAttribute() 
            : base("Silverdark.Editors.DesignerElementViewEditor,Silverdark.Editors, Version=1.0.0.0, Culture=neutral, PublicKeyToken=null", "DesignerElementViewEditor")
        {
        }
    }
}
