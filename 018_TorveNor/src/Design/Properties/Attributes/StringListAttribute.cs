/*
 * Check-list editor whose choices come from one of two places: a fixed string array, or a string[]
 * property of the edited object that is read by reflection when the editor data is built. The data
 * also carries a message for when there are no values, which is empty unless set.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using TorveNor.Utilities;

namespace TorveNor.Design.Properties.Attributes
{
    public class StringListAttribute : PropertyEditorDataProviderAttribute
    {
        /// <summary>
        /// Used only when no property name is in effect; it may stay null.
        /// </summary>
        private string[] values = null;
        /// <summary>
        /// Name of a string[] property on the target object; when set, it takes precedence over the
        /// fixed values.
        /// </summary>
        private string propertyname = null;
        private string noValuesMessage = string.Empty;
        
        public StringListAttribute()
            : base("Silverdark.Editors.CheckListEditor,Silverdark.Editors, Version=1.0.0.0, Culture=neutral, PublicKeyToken=null", "CheckListEditor")
        { }

        public StringListAttribute(string[] values)
            : this()
        {
            this.values = values;
        }

        public StringListAttribute(string property)
            : this()
        {
            this.propertyname = property;
        }

        /// <summary>
        /// Chains through the property-name constructor, then stores the empty-list message.
        /// </summary>
        public StringListAttribute(string property, string noValuesMessage)
            :this(property)
        {
            this.noValuesMessage = noValuesMessage;
        }

        /// <summary>
        /// Calls the base constructor directly with a height, so the fixed values stay null and the
        /// message stays empty.
        /// </summary>
        public StringListAttribute(string property, double height)
            : base("Silverdark.Editors.CheckListEditor,Silverdark.Editors, Version=1.0.0.0, Culture=neutral, PublicKeyToken=null", "CheckListEditor", height)
        {
            this.propertyname = property;
        }

        #region Implementation of ISharedPropertyEditorAttribute

        public override Dictionary<string, object> GetEditorData(object target, MemberInformation member)
        {
            Dictionary<String, Object> data = new Dictionary<string, object>();
            data["values"] = GetValues(target, member);
            data["noValuesMessage"] = noValuesMessage;
            return data;
        }

        #endregion
        
        protected virtual string[] GetValues(object target, MemberInformation member)
        {
            // The reflection path runs only when a non-blank name is set and a target is given;
            // otherwise the fixed values are returned, which may be null.
            if(!String.IsNullOrWhiteSpace(this.propertyname) && target != null)
            {
                // Matches public or non-public instance properties whose name equals the stored
                // name exactly.
                MemberInfo[] members = target.GetType().FindMembers(
                    MemberTypes.Property,
                    BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic,
                    (MemberInfo m, object c) => m.Name == (string)c && m is PropertyInfo,
                    this.propertyname);
                // Throws when the named property does not exist on the target's runtime type.
                if (ArrayUtilities.IsEmpty(members))
                    throw new Exception(string.Format("No member '{0}' found on type '{1}'", this.propertyname, target.GetType().FullName));
                PropertyInfo information = (PropertyInfo)members[0];
                // The property's value is cast to string[], so a property of any other type throws
                // an InvalidCastException.
                return (string[])information.GetValue(target, null);
            }
            return this.values;
        }
    }
}
