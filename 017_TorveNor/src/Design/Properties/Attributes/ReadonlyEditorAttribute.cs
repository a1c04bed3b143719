/*
 * Shows a property in the default read-only editor and passes the property's current value as the
 * display value.
 */
using System.Collections.Generic;

namespace TorveNor.Design.Properties.Attributes
{
    public sealed class ReadonlyEditorAttribute : PropertyEditorDataProviderAttribute
    {
        public ReadonlyEditorAttribute()
            : base("default:readonly")
        {
        }

        public override Dictionary<string, object> GetEditorData(object target, MemberInformation member)
        {
            Dictionary<string, object> data = new Dictionary<string, object>();

            // Only properties are read, so a field member, or a property whose value is null,
            // leaves the dictionary empty.
            if (member.RawMember is System.Reflection.PropertyInfo)
            {
                object value = (member.RawMember as System.Reflection.PropertyInfo).GetValue(target);

                if (value != null)
                {
                    // A string array is passed as it is; any other value goes through ToString, so
                    // 42 becomes "42".
                    data["readOnlyValue"] = (value is string[]) ? value : value.ToString();
                }
            }
            return data;
        }
    }
}
