/*
 * Describes a string selection editor, either a dropdown or a radio list, and supplies its option
 * list as editor data. Options come either from a fixed array or, on each call, from a named
 * property read by reflection on the edited object, which can be sorted.
 */
using System;
using System.Reflection;
using System.Collections.Generic;
using System.Linq;
using TorveNor.Utilities.Data;

namespace TorveNor.Design.Properties
{
    public class SelectStringEditorAttribute : PropertyEditorDataProviderAttribute
    {
        private string valuesPropertyName;
        private bool ignoreNulls;
        private bool labelAtTop;

        /// <summary>
        /// The editor type picks the editor class name, and radio lists put the label on top by
        /// default.
        /// </summary>
        public SelectStringEditorAttribute(SelectStringEditorType editorType = SelectStringEditorType.DropdownList) : base(editorType == SelectStringEditorType.DropdownList ? "default:combo" : "default:radiolist")
        {
            this.LabelAtTop = (editorType == SelectStringEditorType.RadioList);
        }
        public SelectStringEditorAttribute(string[] values, SelectStringEditorType editorType = SelectStringEditorType.DropdownList, Boolean labelAtTop = false)
            : this(editorType)
        {
            this.values = values;
            this.LabelAtTop = labelAtTop;
        }
        public SelectStringEditorAttribute(string valuesPropertyName, SelectStringEditorType editorType = SelectStringEditorType.DropdownList, Boolean sortValues = true) : this(editorType)
        {
            // sortValues applies only to values read from the named property; a fixed array keeps
            // its order.
            this.valuesPropertyName = valuesPropertyName;
            this.sortValues = sortValues;
        }
        public SelectStringEditorAttribute(string valuesPropertyName, Boolean ignoreNulls, SelectStringEditorType editorType = SelectStringEditorType.DropdownList, Boolean sortValues = true) : this(valuesPropertyName, editorType, sortValues)
        {
            this.ignoreNulls = ignoreNulls;
        }

        private string[] values = null;
        private Boolean sortValues = true;
        public override Dictionary<string, object> GetEditorData(object target, MemberInformation member)
        {
            Dictionary<string, object> ret = new Dictionary<string, object>();
            ret["values"] = GetValues(target, member);
            // IgnoreNulls is written only when it is true, while LabelAtTop is always written.
            if (this.ignoreNulls)
                ret["IgnoreNulls"] = true;
            ret["LabelAtTop"] = LabelAtTop;
            return ret;
        }
        public bool IgnoreNulls
        {
            get { return ignoreNulls; }
            set { ignoreNulls = value; }
        }
        public bool SortValues
        {
            get { return sortValues; }
            set { sortValues = value; }
        }
        public bool LabelAtTop
        {
            get
            {
                return labelAtTop;
            }
            set { labelAtTop = value; }
        }

        protected virtual string[] GetValues(object target, MemberInformation member)
        {
            if (!string.IsNullOrWhiteSpace(valuesPropertyName))
            {
                // Finds a property with that name, whether public or not and whether instance or
                // static, and reads the first match.
                MemberInfo[] members = target.GetType().FindMembers(MemberTypes.Property, BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic, delegate(MemberInfo m, object c) { return m.Name == (string)c && m is PropertyInfo; }, valuesPropertyName);
                if (members != null && members.Length != 0)
                {
                    PropertyInfo prop = (PropertyInfo)members[0];
                    // The result replaces the stored values, so if the property cannot be found on
                    // a later call, the last values read are returned.
                    this.values = (string[])prop.GetValue(target, null);
                    if (this.values != null)
                        this.values = sortValues ? this.values.OrderBy(x => x).ToArray() : this.values.ToArray();
                }
            }
            // When there are no values, an empty array is returned, never null.
            return values ?? new string[0];
        }
    }
}
