/*
 * Attribute for string properties edited through a drop-down or radio list of allowed values. The
 * values come either from a fixed array given to the constructor or from a string-array property
 * on the target named by valuesPropertyName. That property is read each time GetEditorData runs
 * and is sorted unless SortValues is false. The editor data always holds values and LabelAtTop,
 * and adds IgnoreNulls only when it is true.
 */
using TorveNor.Data.Sorting;
using System;
using System.Linq;
using System.Collections.Generic;
using System.Reflection;
namespace TorveNor.Design.Properties
{
    /// <summary>
    /// Defines a property who's string value must be from a predefined set of values.
    /// This is done to prevent these strings from being mistyped or left to chance about how interfaces will string compare.
    /// It also is an easy way to use simple enumerations as selectable drop-downs.
    /// </summary>
    public class SelectStringEditorAttribute : PropertyEditorDataProviderAttribute
    {
        /// <summary>
        /// DropdownList maps to "default:combo" and anything else to "default:radiolist". A radio
        /// list puts the label at the top by default.
        /// </summary>
        public SelectStringEditorAttribute(SelectStringEditorType editorType = SelectStringEditorType.DropdownList) :
            base(editorType == SelectStringEditorType.DropdownList ? "default:combo" : "default:radiolist")
        {
            LabelAtTop = editorType == SelectStringEditorType.RadioList;
        }

        /// <summary>
        /// labelAtTop is assigned after the chained constructor runs, so it overrides the
        /// radio-list default; with no argument it is false.
        /// </summary>
        public SelectStringEditorAttribute(string[] values, SelectStringEditorType editorType = SelectStringEditorType.DropdownList, bool labelAtTop = false) : this(editorType)
        {
            this.values = values;
            this.LabelAtTop = labelAtTop;
        }

        /// <summary>
        /// Values are read by name from the target each time; sortValues defaults to true.
        /// </summary>
        public SelectStringEditorAttribute(string valuesPropertyName, SelectStringEditorType editorType = SelectStringEditorType.DropdownList, bool sortValues = true) : this(editorType)
        {
            this.valuesPropertyName = valuesPropertyName;
            this.sortValues = sortValues;
        }

        public SelectStringEditorAttribute(string valuesPropertyName,bool ignoreNulls, SelectStringEditorType editorType = SelectStringEditorType.DropdownList, bool sortValues = true) : this(valuesPropertyName, editorType, sortValues)
        {
            this.ignoreNulls = ignoreNulls;
        }

        private string valuesPropertyName;
        private bool ignoreNulls;
        private bool labelAtTop;

        public bool IgnoreNulls {
            get { return this.ignoreNulls; }
            set { ignoreNulls = value; }
        }


        /// <summary>
        /// Holds the fixed list, and is also overwritten by GetValues whenever the named property
        /// is read.
        /// </summary>
        private string[] values = null;
        private bool sortValues = true;

        public bool SortValues {
            get { return this.sortValues; }
            set { this.sortValues = value; }
        }

        public bool LabelAtTop {
            get {
                return labelAtTop;
            }
            set {
                labelAtTop = value;
            }
        }

        public override Dictionary<string, object> GetEditorData(object target, MemberInformation member)
        {
            Dictionary<string, object> editorData = new Dictionary<string, object>();
            editorData["values"] = GetValues(target, member);
            // The key is added only when true, so false is sent as an absent key.
            if (this.ignoreNulls)
                editorData["IgnoreNulls"] = true;
            editorData["LabelAtTop"] = LabelAtTop;
            return editorData;
        }


        /// <summary>
        /// Returns the values for this
        /// </summary>
        protected virtual string[] GetValues(object target, MemberInformation member)
        {
            // Finds the named property, public or non-public, instance or static, and casts its
            // value to string[], which throws if the value is not one.
            if (!String.IsNullOrWhiteSpace(valuesPropertyName))
            {
                MemberInfo[] members = target.GetType().FindMembers(
                                            MemberTypes.Property,
                                            BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Static,
                                            delegate(MemberInfo m, Object c) { return (m.Name == (string)c) && ((m is PropertyInfo)); },
                                            valuesPropertyName);
                if (members != null && members.Length != 0)
                {

                    PropertyInfo propInfo = (PropertyInfo)members[0];
                    values = (string[])propInfo.GetValue(target, null);

                    // Sorting uses default string ordering, for example ["b","a"] becomes
                    // ["a","b"]. Either branch stores a fresh array. A fixed list from the
                    // constructor is never sorted here.
                    if(values != null)
                        values = sortValues ? values.OrderBy(x => x).ToArray() : values.ToArray();

                }
            }
            // Falls back to the field when no name is set or no property matches; null becomes an
            // empty array.
            return values ?? new string[0];
        }

    }
}
