/*
 * Offers string properties a drop-down whose entries can also be typed over. The entries come
 * either from a fixed array given to the constructor or, when a property name is given, from that
 * property of the edited object, which is read each time GetEditorData runs.
 */
using System;
using System.Collections.Generic;
using TorveNor.Design.Properties;
using TorveNor.Utilities.Reflection;
namespace TorveNor.Design.Properties.Attributes
{
    [RuntimeSelectablePropertyEditor]
    public class EditableDropDownEditorAttribute : PropertyEditorDataProviderAttribute, IRuntimeSelectablePropertyEditor
    {
        public EditableDropDownEditorAttribute() : base("Silverdark.Editors.EditableDropDownEditor,Silverdark.Editors, Version=1.0.0.0, Culture=neutral, PublicKeyToken=null", "EditableDropDownEditor") { }
        public EditableDropDownEditorAttribute(string[] values) : this()
        {
            this.values = values;
        }

        public EditableDropDownEditorAttribute(string valuesPropertyName) : this()
        {
            this.valuesPropertyName = valuesPropertyName;
        }

        public override Dictionary<string, object> GetEditorData(object target, MemberInformation member)
        {
            Dictionary<string, object> result = new Dictionary<string, object>();
            result["values"] = GetValues(target, member);
            return result;   
        }

        /// <summary>
        /// When a property name is set, the first public property with that exact name, instance or
        /// static, is read by reflection, and its string[] value replaces the cached values field.
        /// Otherwise the constructor's array is used, and null becomes an empty array.
        /// </summary>
        protected virtual string[] GetValues(object target, MemberInformation member)
        {
            if (!string.IsNullOrWhiteSpace(valuesPropertyName))
            {
                System.Reflection.MemberInfo[] members = target.GetType().FindMembers(System.Reflection.MemberTypes.Property, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Static, (m, c) => m.Name == (string)c && m is System.Reflection.PropertyInfo, valuesPropertyName);
                System.Reflection.PropertyInfo pi = (System.Reflection.PropertyInfo)members[0];
                values = (string[])pi.GetValue(target, null);
            }
            return values ?? new string[0];
        }

        private string valuesPropertyName;
        private string[] values = null;


        public System.Type[] GetForTypes()
        {
            return new Type[] { typeof(string) };
        }
    }
}
