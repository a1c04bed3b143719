/*
 * Points a property at a picker editor named by an assembly-qualified type name and an editor
 * name, and hands that editor a dictionary holding the org-unit flag, the edited target object and
 * a title.
 */
using TorveNor.Design.Properties;
using System;
using System.Collections.Generic;
using TorveNor.Design.ConfigurationStorage;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Services.ContextData;

namespace TorveNor.Design.Properties
{
	public class ActiveDirectoryPickerEditorAttribute : PropertyEditorDataProviderAttribute
	{
		string title = null;
		bool IsOrgUnit = false;

        public ActiveDirectoryPickerEditorAttribute() : base("Welnotec.Editors.ActiveDirectoryPickerEditor,Welnotec.Editors, Version=1.0.0.0, Culture=neutral, PublicKeyToken=null", "ActiveDirectoryPickerEditor")
        {
        }


        /// <summary>
        /// Chains to the parameterless constructor so the editor names are set before the flag and
        /// title are stored.
        /// </summary>
        public ActiveDirectoryPickerEditorAttribute(bool IsOrgUnit, string title) : this()
		{
			this.title = title;
			this.IsOrgUnit = IsOrgUnit;
		}


		/// <summary>
		/// Builds a new dictionary on each call; with the parameterless constructor title is null
		/// and IsOrgUnit false.
		/// </summary>
		public override Dictionary<string, object> GetEditorData(object target, MemberInformation member)
		{
            var data = new Dictionary<string, object>();
            data["IsOrgUnit"] = IsOrgUnit;
            data["object"] = target;
            data["title"] = title;
			return data;
		}


	}

}
