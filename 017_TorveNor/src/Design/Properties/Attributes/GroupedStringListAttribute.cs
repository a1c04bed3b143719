/*
 * Supplies a grouped list editor with its DataPair values. The values come either from a fixed
 * array given to the constructor or, by reflection, from a named property of the edited object.
 * GetEditorData packs the values, plus the height when one is set, into the dictionary the editor
 * receives.
 */
using System;
using System.Collections.Generic;
using TorveNor.Design.Properties.Attributes;
using TorveNor.ServiceLayer.Services.ContextData;
using System.Reflection;
using TorveNor.Utilities;

namespace TorveNor.Design.Properties.Attributes
{
    public class GroupedStringListAttribute : PropertyEditorDataProviderAttribute
    {       
        private DataPair[] values;
        private string propertyname;

        public GroupedStringListAttribute() : base("Silverdark.Editors.CheckListEditor,Silverdark.Editors, Version=1.0.0.0, Culture=neutral, PublicKeyToken=null", "GroupedListEditor") { }

        public GroupedStringListAttribute(DataPair[] values) : this()
        {
            this.values = values;
        }

        public GroupedStringListAttribute(string property) : this()
        {
            this.propertyname = property;
        }

        public override Dictionary<string, object> GetEditorData(object target, MemberInformation member)
        {
            Dictionary<string, object> data = new Dictionary<string, object>();

            // The "values" key is always written, even when GetValues returns null.
            data["values"] = this.GetValues(target, member);

            if (this.Height.HasValue)
            {
                data["height"] = this.Height;
            }

            return data;
        }

        protected virtual DataPair[] GetValues(object target, MemberInformation member)
        {
            // A property name takes precedence over the fixed array. If the name is set but target
            // is null, the fixed array is returned instead, and it is null when the property-name
            // constructor was used.
            if (!String.IsNullOrWhiteSpace(propertyname) && target != null)
            {
                // Matches public and non-public instance properties by exact, case-sensitive name.
                MemberInfo[] found = target.GetType().FindMembers(MemberTypes.Property, BindingFlags.Public | BindingFlags.Instance | BindingFlags.NonPublic, (m, c) => { return m.Name == (string)c && m is PropertyInfo; }, this.propertyname);

                if (ArrayUtilities.IsEmpty(found))
                {
                    // An unknown property name raises LoggedException rather than falling back to
                    // the fixed values.
                    throw new LoggedException(String.Format("No member '{0}' found on type '{1}'", this.propertyname, target.GetType().FullName));
                }

                // The first match is used, and its value must be a DataPair array or null, or the
                // cast throws InvalidCastException.
                return (DataPair[])((PropertyInfo)found[0]).GetValue(target, null);
            }

            return this.values;
        }
    }
}
