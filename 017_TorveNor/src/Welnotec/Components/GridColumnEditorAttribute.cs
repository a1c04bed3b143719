/*
 * Ties a field or property to the grid-column editor named by the assembly-qualified type string
 * given to the base class, and supplies that editor with its settings.
 */
using System;
using System.Collections.Generic;
using TorveNor.Design.Properties;
using TorveNor.Utilities.Data;

namespace Welnotec.Components
{
	[AttributeUsage(AttributeTargets.Field | AttributeTargets.Property, AllowMultiple =false)]
	class GridColumnEditorAttribute : PropertyEditorDataProviderAttribute
	{
		/// <summary>
		/// Names of properties on the target object, whose values are read again on each
		/// GetEditorData call.
		/// </summary>
		string fieldsPropertyName;
		string fieldTypesPropertyName;
		public GridColumnEditorAttribute(string fieldsPropertyName, string fieldTypesPropertyName)
			: base("Welnotec.Components.Editors.GridColumnEditor,Welnotec.Components, Version=1.0.0.0, Culture=neutral, PublicKeyToken=null")
		{
			this.fieldsPropertyName = fieldsPropertyName;
			this.fieldTypesPropertyName = fieldTypesPropertyName;

		}

		public override Dictionary<string, object> GetEditorData(object target, MemberInformation member)
		{
			// Leaves add, delete, edit and move enabled and sorting off, then reads the field list
			// and the type list from the target through the stored property names.
			return new Dictionary<string, object>() {
				{ "DisableAdd",false},
				{ "DisableDelete",false},
				{ "DisableEdit", false},
				{ "DisableMoveUpDown", false },
				{ "SortOrder", ArraySortOrder.None },
				{ "fields", DataUtilities.GetValue(target, this.fieldsPropertyName, false, true)},
				{ "types", DataUtilities.GetValue(target, this.fieldTypesPropertyName, false, true)}
			};
		}
	}
}
