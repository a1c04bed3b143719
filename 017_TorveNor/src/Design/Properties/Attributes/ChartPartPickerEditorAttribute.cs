/*
 * Attribute that supplies a chart part picker editor with its data. The editor receives, under one
 * key, the current value of another property on the edited object, and the string constructor
 * names that property.
 */
using System.Collections.Generic;
using System.Reflection;

namespace TorveNor.Design.Properties.Attributes
{
    public class ChartPartPickerEditorAttribute : PropertyEditorDataProviderAttribute
    {
        public ChartPartPickerEditorAttribute() : 
            base("Silverdark.Components.Page.Charts.ChartPartPicker,Silverdark.Editors, Version=1.0.0.0, Culture=neutral, PublicKeyToken=null",
                "ChartPartPicker")
        {
        }

        public ChartPartPickerEditorAttribute(string AvalibleChartPartProperty) : this()
        {
            this.availbleChartPartsPropertyName = AvalibleChartPartProperty;
        }

        public string availbleChartPartsPropertyName { get; set; }

        public override Dictionary<string, object> GetEditorData(object target, MemberInformation member)
        {
            Dictionary<string, object> result = new Dictionary<string, object>();
            // The key "AvailableChartParts" maps to the other property's value, or to null when no
            // property name was given or the target is null.
            result["AvailableChartParts"] = GetTarget(target, member);
            return result;
        }

        private object GetTarget(object target, MemberInformation member)
        {
            if (this.availbleChartPartsPropertyName != null && target != null)
            {
                // Searches public and non-public instance properties for an exact, case-sensitive
                // name match and reads the first one found.
                return
                    ((PropertyInfo)target.GetType()
                        .FindMembers(MemberTypes.Property, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, (m, c) => m.Name == (string)c && m is PropertyInfo, this.availbleChartPartsPropertyName)[0])
                        .GetValue(target, null);
            }

            return null;
        }
    }
}
