/*
 * Hands a chart series editor its data source, which is either the edited object itself or the
 * value of one of that object's properties, chosen by name. GetEditorData picks between the two
 * cases, and for the named case GetTarget reads the property through reflection.
 */
using System;
using System.Collections.Generic;
using TorveNor.Design.Properties;

namespace TorveNor.Design.Properties.Attributes
{
    public class ChartSeriesEditorAttribute : PropertyEditorDataProviderAttribute
    {
        private const string EDITOR_TYPE_NAME = "Silverdark.Editors.ChartSeriesEditor,Silverdark.Editors, Version=1.0.0.0, Culture=neutral, PublicKeyToken=null";
        /// <summary>
        /// GetEditorData stores the source object under this key, and the editor reads it back by
        /// the same name.
        /// </summary>
        public const string ChartSeriesSource = "ChartSeriesSource";

        public ChartSeriesEditorAttribute() : base(EDITOR_TYPE_NAME, "ChartSeriesEditor") { }
        public ChartSeriesEditorAttribute(string chartInfoPropertyName) : this()
        {
            this.ChartInfoPropertyName = chartInfoPropertyName;
        }

        public override Dictionary<string, object> GetEditorData(object target, MemberInformation member)
        {
            Dictionary<string, object> result = new Dictionary<string, object>();
            // A null, empty or whitespace property name makes the edited object itself the source.
            // With ChartInfoPropertyName set to "Info", the source is target.Info instead.
            if (String.IsNullOrWhiteSpace(this.ChartInfoPropertyName))
            {
                result[ChartSeriesSource] = target;
            }
            else
            {
                result[ChartSeriesSource] = this.GetTarget(target, member);
            }
            return result;

        }

        public string ChartInfoPropertyName {get; set;}

        private object GetTarget(object target, MemberInformation member)
        {
            // With no target there is nothing to read, so the source is null.
            if (this.ChartInfoPropertyName != null && target != null)
            {
                System.Reflection.MemberInfo[] members = target.GetType().FindMembers(System.Reflection.MemberTypes.Property, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Static, (m, c) => m.Name == (string) c && m is System.Reflection.PropertyInfo, this.ChartInfoPropertyName);
                System.Reflection.PropertyInfo pi = (System.Reflection.PropertyInfo)members[0];
                return pi.GetValue(target, null);
            }
            else
                return null;
        }
    }
}
