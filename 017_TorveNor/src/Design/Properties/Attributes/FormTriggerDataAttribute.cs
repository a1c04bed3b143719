/*
 * Supplies the editor with an array of FormTriggerData, read by reflection from another property
 * on the edited object whose name is given to the constructor. The public GetEditorData builds a
 * fresh dictionary and stores that array under the key "values".
 */
using System;
using System.Collections.Generic;
using TorveNor.Design.Properties.Attributes;
using TorveNor;
using TorveNor.Utilities;
using TorveNor.Design.ConfigurationStorage.Attributes;
using System.Reflection;
using System.Xml.Serialization;
using NorbeTix.UI.Forms;


namespace TorveNor.Design.Properties.Attributes
{
    public class FormTriggerDataAttribute : PropertyEditorDataProviderAttribute
    {
        private string propertyname;
        protected virtual FormTriggerData[] GetValues(object target, MemberInformation member)
        {
            if (!String.IsNullOrWhiteSpace(propertyname) && target != null)
            {
                // Matches public or non-public instance properties by exact, case-sensitive name,
                // passing the name in through the filter's criteria argument.
                MemberInfo[] infos = target.GetType().FindMembers(MemberTypes.Property, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance, (m, c) => m.Name == ((string)c) && m is PropertyInfo, propertyname);
                if (ArrayUtilities.IsEmpty(infos))
                {
                    // A named property that doesn't exist is reported by throwing rather than by
                    // returning null.
                    throw new LoggedException(String.Format("No member '{0}' found on type '{1}'", propertyname, target.GetType().FullName));
                }
                
                return (FormTriggerSourceData[])((PropertyInfo)infos[0]).GetValue(target, null);
            }
            // A blank property name or a null target yields null, which is then stored as the
            // "values" entry.
            return null;
        }

        public FormTriggerDataAttribute(string property)
            : base("FormTriggerData")
        {
            this.propertyname = property;
        }

        private void GetEditorData(object target, MemberInformation member, Dictionary<string, object> data)
        {
            data["values"] = GetValues(target, member);
        }
        public override Dictionary<string, object> GetEditorData(object target, MemberInformation member)
        {
            Dictionary<string, Object> result = new Dictionary<string, object>();
            GetEditorData(target, member, result);
            return result;
        }
    }
}
