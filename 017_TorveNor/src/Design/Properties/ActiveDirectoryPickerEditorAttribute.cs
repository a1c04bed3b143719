/*
 * Property editor attribute that selects the Active Directory picker editor and passes it the
 * org-unit flag, a title and the target object.
 */
using System;
using System.Collections.Generic;
using TorveNor.Design.ConfigurationStorage.Attributes;

namespace TorveNor.Design.Properties
{
    public class ActiveDirectoryPickerEditorAttribute : PropertyEditorDataProviderAttribute
    {
        private string title;
        private bool IsOrgUnit;

        public ActiveDirectoryPickerEditorAttribute()
            : base("Silverdark.Editors.ActiveDirectoryPickerEditor,Silverdark.Editors, Version=1.0.0.0, Culture=neutral, PublicKeyToken=null", "ActiveDirectoryPickerEditor")
        {
        }

        /// <summary>
        /// The parameterless constructor runs first to set the editor type; without this overload,
        /// title stays null and IsOrgUnit stays false.
        /// </summary>
        public ActiveDirectoryPickerEditorAttribute(bool IsOrgUnit, string title)
            : this()
        {
            this.title = title;
            this.IsOrgUnit = IsOrgUnit;
        }

        /// <summary>
        /// The keys are IsOrgUnit, object (the target itself) and title.
        /// </summary>
        public override Dictionary<string, object> GetEditorData(object target, MemberInformation member)
        {
            return new Dictionary<string, object>
            {
                { "IsOrgUnit", IsOrgUnit },
                { "object", target },
                { "title", title }
            };
        }
    }
}
