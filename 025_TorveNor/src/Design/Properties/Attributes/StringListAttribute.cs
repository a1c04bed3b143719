/*
 * Shows a string property as a check list. The choices come either from a fixed array or, when a
 * property name is given, from that property on the edited object, read by reflection each time
 * GetEditorData runs. The editor data also carries a message for an empty list and, optionally, a
 * height.
 */
using System;
using System.Collections.Generic;
using TorveNor.Utilities;

namespace TorveNor.Design.Properties.Attributes
{
    public class StringListAttribute : PropertyEditorDataProviderAttribute
    {
        /// <summary>
        /// Only one source is used: a non-blank property name takes priority over values.
        /// </summary>
        string[] values = null;
        string propertyname = null;
        string noValuesMessage = string.Empty;

        public StringListAttribute() : base("Silverdark.Editors.CheckListEditor,Silverdark.Editors, Version=1.0.0.0, Culture=neutral, PublicKeyToken=null", "CheckListEditor") { }
        public StringListAttribute(string[] values) : this() { this.values = values; }

        /// <summary>
        /// Looks for a property on the current object with the given name.  That property is expected to return the list of acceptable values for this property.
        /// </summary>
        public StringListAttribute(string property) : this() { this.propertyname = property; }
        public StringListAttribute(string property, string noValuesMessage) : this(property) { this.noValuesMessage = noValuesMessage; }
        /// <summary>
        /// Same as the property-name constructor, but it passes a height to the base; this path
        /// leaves noValuesMessage empty.
        /// </summary>
        public StringListAttribute(string property, double height) : base("Silverdark.Editors.CheckListEditor,Silverdark.Editors, Version=1.0.0.0, Culture=neutral, PublicKeyToken=null", "CheckListEditor", height) { this.propertyname = property; }

        public override Dictionary<string, object> GetEditorData(object target, MemberInformation member)
        {
            Dictionary<string, object> data = new Dictionary<string, object>();
            data["values"] = this.GetValues(target, member);
            data["noValuesMessage"] = this.noValuesMessage;
            // Height is added only when the base holds a value for it.
            if (Height != null)
            {
                data["height"] = Height;
            }
            return data;
        }

        protected virtual string[] GetValues(object target, MemberInformation member)
        {
            // Without a target the property name is ignored, and the fixed values, possibly null,
            // are returned.
            if (!string.IsNullOrWhiteSpace(this.propertyname) && target != null)
            {
                // Finds a public or non-public instance property whose name matches exactly; the
                // name is passed to the filter as its criteria argument.
                var matchingMembers = target.GetType().FindMembers(System.Reflection.MemberTypes.Property, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic, delegate(System.Reflection.MemberInfo m, object c) { return m.Name == (string)c && m as System.Reflection.PropertyInfo != null; }, propertyname);
                if (ArrayUtilities.IsEmpty(matchingMembers))
                    throw new Exception(String.Format("No member '{0}' found on type '{1}'", propertyname, target.GetType().FullName));

                var pi = matchingMembers[0] as System.Reflection.PropertyInfo;
                // Takes the first match and casts its value to string[]. A property of another
                // type throws InvalidCastException, and a null value passes through as null.
                return (string[])pi.GetValue(target, null);
            }
            return values;
        }

    }
}
