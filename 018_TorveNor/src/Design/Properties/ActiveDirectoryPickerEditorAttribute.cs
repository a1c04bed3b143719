/*
 * Marks a property for the Active Directory picker editor and, on each request, gives that editor
 * the org-unit flag, the target object and the dialog title.
 */
using System;
using System.Collections.Generic;

namespace TorveNor.Design.Properties
{
	/// <summary>
	/// An editor that is used to display Active Directory related dialog                      
	/// </summary>
	public class ActiveDirectoryPickerEditorAttribute : PropertyEditorDataProviderAttribute
	{
		string title = null;
		bool IsOrgUnit = false;
        
		public ActiveDirectoryPickerEditorAttribute() :
			base("Silverdark.Editors.ActiveDirectoryPickerEditor,Silverdark.Editors, Version=1.0.0.0, Culture=neutral, PublicKeyToken=null", "ActiveDirectoryPickerEditor")
		{ }

		/// <summary>
		/// Chains to the parameterless constructor so the editor type is set before the flag and
		/// title are stored.
		/// </summary>
		public ActiveDirectoryPickerEditorAttribute(bool IsOrgUnit, string title) :
			this()
		{
			this.title = title;
			this.IsOrgUnit = IsOrgUnit;
        }

        /// <summary>
        /// Returns a new dictionary each call and ignores member; title stays null unless the
        /// two-argument constructor was used.
        /// </summary>
        public override Dictionary<String, object> GetEditorData(object target, MemberInformation member)
        {
			Dictionary<string, object> data = new Dictionary<string, object>();
			data["IsOrgUnit"] = IsOrgUnit;
			data["object"] = target;
			data["title"] = title;
			return data;
        }

	}
}
