/*
 * Names the tags editor, in both its desktop and its MVC form, for the marked property.
 */
using System;

namespace TorveNor.Design.Properties.Attributes
{
    public class TagsEditorAttribute : PropertyEditorAttribute
    {
		public TagsEditorAttribute() : base("Silverdark.Editors.TagsEditor,Silverdark.Editors, Version=1.0.0.0, Culture=neutral, PublicKeyToken=null", "TagsEditor")
		{
		}
    }
}
