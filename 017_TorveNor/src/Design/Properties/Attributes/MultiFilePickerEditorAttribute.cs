/*
 * Attaches a multi-file picker editor to a property, naming both its assembly-qualified type and
 * its short editor name.
 */
using System;

namespace TorveNor.Design.Properties.Attributes
{
	public class MultiFilePickerEditorAttribute : PropertyEditorAttribute
	{
		public MultiFilePickerEditorAttribute()
			: base("Silverdark.Editors.MultiFilePickerEditor,Silverdark.Editors, Version=1.0.0.0, Culture=neutral, PublicKeyToken=null", "MultiFilePickerEditor")
		{

		}
	}
}
