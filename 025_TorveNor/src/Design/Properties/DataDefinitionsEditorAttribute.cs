using System;
using TorveNor.ServiceLayer.Utilities;

namespace TorveNor.Design.Properties
{
	/// <summary>
	/// Array editor with sorting turned off after the base constructor sets it to ascending; the
	/// ascending argument is overridden.
	/// </summary>
	public class DataDefinitionsEditorAttribute : ArrayTypeEditorAttribute
	{
		private static Log log = new Log(typeof(DataDefinitionsEditorAttribute));

		private const string SL_EDITOR = @"Silverdark.Editors.LinkArrayEditor,Silverdark.Editors, Version=1.0.0.0, Culture=neutral, PublicKeyToken=null";
		private const string H_EDITOR = "DataDefinitionsEditor";

		public DataDefinitionsEditorAttribute() : base(SL_EDITOR, H_EDITOR, ArraySortOrder.Ascending)
		{ howSort = ArraySortOrder.None; }

	}
}
