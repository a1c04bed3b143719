/*
 * Editor attribute for data-definition arrays that adds the edit-inputs mode, and optionally a
 * read-only flag, to the data passed to the editor.
 */
using System;
using TorveNor.ServiceLayer.Utilities;
using System.Collections.Generic;

namespace TorveNor.Design.Properties
{
	public class DataDefinitionsEditorAttribute : ArrayTypeEditorAttribute
	{
		private static Log log = new Log(typeof(DataDefinitionsEditorAttribute));

		private const string SL_EDITOR = @"Silverdark.Editors.LinkArrayEditor,Silverdark.Editors, Version=1.0.0.0, Culture=neutral, PublicKeyToken=null";
		private const string H_EDITOR = "DataDefinitionsEditor";

		/// <summary>
		/// The body runs after the base constructor, so howSort ends as ArraySortOrder.None.
		/// </summary>
		public DataDefinitionsEditorAttribute() : base(SL_EDITOR, H_EDITOR, ArraySortOrder.Ascending)
		{ howSort = ArraySortOrder.None; }

		/// <summary>
		/// As in the parameterless form, howSort is set to None after the base constructor,
		/// whatever the Ascending argument led the base to do.
		/// </summary>
		public DataDefinitionsEditorAttribute(EditInputsType editInputs = EditInputsType.Additional)
			: base(SL_EDITOR, H_EDITOR, ArraySortOrder.Ascending)
		{
			this.editInputs = editInputs;

			this.howSort = ArraySortOrder.None;
		}

		public DataDefinitionsEditorAttribute(EditInputsType editInputs, string isReadonlyPropertyName)
			: this(editInputs)
		{
			this.isReadonlyPropertyName = isReadonlyPropertyName;
		}

		/// <summary>
		/// EditInputs is always added. Readonly is added only when a property name was given, and
		/// its value is read from target as a bool through GetMemberValue. Add throws
		/// ArgumentException if the base data already holds either key.
		/// </summary>
		public override Dictionary<string, object> GetEditorData(object target, MemberInformation member)
		{
			var data = base.GetEditorData(target, member);
			data.Add("EditInputs", this.editInputs);

			if (!string.IsNullOrEmpty(this.isReadonlyPropertyName)) {
				var readOnly = GetMemberValue<bool>(target, isReadonlyPropertyName, false);
				data.Add("Readonly", readOnly);
			}
			return data;
		}

		/// <summary>
		/// Stays Additional unless a constructor that takes editInputs sets it.
		/// </summary>
		readonly EditInputsType editInputs = EditInputsType.Additional;

		private readonly string isReadonlyPropertyName;
	}
}
