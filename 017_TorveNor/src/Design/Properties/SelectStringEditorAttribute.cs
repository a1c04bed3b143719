using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using TorveNor.Design.Flow.Mapping;
using TorveNor.Design.Properties.Attributes;
using TorveNor.ServiceLayer.Services.ContextData;

namespace TorveNor.Design.Properties {
    /// <summary>
    /// This attribute indicates that a combolist should be shown for this property.
    /// </summary>
    public class SelectStringEditorAttribute : DropDownEditorAttribute
    {
        /// <summary>
        /// Cached after the first lookup through valuesPropertyName; each GetValues call overwrites
        /// it with the freshly read and sorted copy.
        /// </summary>
        private string[] values;
        private string valuesPropertyName;
        private bool ignoreNulls = false;
        private bool labelAtTop;
        private bool sortValues = true;
        private SelectStringEditorType editorType;
        private bool required;
        private bool autoRefresh;
        private bool multiSelect;
        private bool useAutoSubmit;
        
        /// <summary>
        /// Constructs a attribute without a combolist.
        /// </summary>
        public SelectStringEditorAttribute(SelectStringEditorType editorType = SelectStringEditorType.DropdownList) : base(editorType == SelectStringEditorType.DropdownList ? "default:combo" : "default:radiolist")
        {
            this.editorType = editorType; 
            // Radio lists default to a label above the list, dropdowns to a label beside it; the
            // later constructors may override this.
            this.LabelAtTop = (editorType == SelectStringEditorType.RadioList) ? true : false;
        }

        /// <summary>
        /// Constructs the attributes with a combolist.
        /// </summary>
        /// <param name="values">To show for the combo list.</param>
        public SelectStringEditorAttribute(string[] values, SelectStringEditorType editorType = SelectStringEditorType.DropdownList, bool labelAtTop = false) : this(editorType)
        {
            this.values = values;
            // Overrides the editor-type default set by the chained constructor, so a radio list
            // built with this constructor gets labelAtTop false unless passed true.
            this.LabelAtTop = labelAtTop;
        }

        /// <summary>
        /// Construct the attribute and read the combolist values from a property of the class.
        /// </summary>
        /// <param name="valuesPropertyName">The name of the property that returns the array of values.</param>
        /// <param name="required">True if a value must be selected.</param>
        /// <param name="autoRefresh">True if the editor is refreshed when the selection changes.</param>
        /// <param name="multiSelect">True if several values may be selected.</param>
        /// <param name="useAutoSubmit">True if a selection is submitted as soon as it is made.</param>
        public SelectStringEditorAttribute(string valuesPropertyName, SelectStringEditorType editorType = SelectStringEditorType.DropdownList, bool sortValues = true, bool required = false, bool autoRefresh = false, bool multiSelect = false, bool useAutoSubmit = false) : this(editorType)
        {
            this.valuesPropertyName = valuesPropertyName;
            this.sortValues = sortValues;
            this.required = required;
            this.autoRefresh = autoRefresh;
            this.multiSelect = multiSelect;
            this.useAutoSubmit = useAutoSubmit;
        }
    
        /// <summary>
        /// Construct the attribute and read the combolist values from a property of the class.
        /// </summary>
        /// <param name="valuesPropertyName">The name of the property that returns the array of values.</param>
        /// <param name="ignoreNulls">True if dont show anything for a null selection.</param>
        public SelectStringEditorAttribute(string valuesPropertyName, bool ignoreNulls, SelectStringEditorType editorType = SelectStringEditorType.DropdownList, bool sortValues = true) : this(valuesPropertyName, editorType, sortValues)
        {
            this.ignoreNulls = ignoreNulls;
        }

        /// <summary>
        /// Only radio lists get their values embedded in the editor data; dropdowns fetch them
        /// separately through GetDropDownOptions.
        /// </summary>
        public override Dictionary<string, object> GetEditorData(object target, MemberInformation member)
        {
            var dict = new Dictionary<string, object>(base.GetEditorData(target, member));
            
            if (editorType == SelectStringEditorType.RadioList)
                dict["values"] = GetValues(target, member);
            if (ignoreNulls)
                dict["IgnoreNulls"] = true;
            dict["LabelAtTop"] = LabelAtTop;
            dict["AllowFreeText"] = AllowFreeText;
            if (ReadOnly)
                dict["ReadOnly"] = true;
            if (required)
                dict["Required"] = true;
            if (autoRefresh)
                dict["AutoRefresh"] = true;
            if (multiSelect)
                dict["MultiSelect"] = true;
            if (useAutoSubmit)
                dict["UseAutoSubmit"] = true;

            return dict;
        }

        public bool AllowFreeText { get; set; }

        /// <summary>
        /// True if the selected value is shown but cannot be changed.
        /// </summary>
        public bool ReadOnly { get; set; }

        /// <summary>
        /// True if dont show anything for a null selection.
        /// </summary>
        public bool IgnoreNulls 
        {
            get { return this.ignoreNulls; }
            set { this.ignoreNulls = value; }
        }

        public bool SortValues
        {
            get { return sortValues; }
            set { sortValues = value; }
        }

        public bool LabelAtTop
        {
            get { return labelAtTop; }
            set { labelAtTop = value; }
        }

        /// <summary>
        /// True if a value must be selected.
        /// </summary>
        public bool Required
        {
            get { return required; }
            set { required = value; }
        }

        /// <summary>
        /// True if the editor is refreshed when the selection changes.
        /// </summary>
        public bool AutoRefresh
        {
            get { return autoRefresh; }
            set { autoRefresh = value; }
        }

        /// <summary>
        /// True if several values may be selected.
        /// </summary>
        public bool MultiSelect
        {
            get { return multiSelect; }
            set { multiSelect = value; }
        }

        /// <summary>
        /// True if a selection is submitted as soon as it is made.
        /// </summary>
        public bool UseAutoSubmit
        {
            get { return useAutoSubmit; }
            set { useAutoSubmit = value; }
        }

        /// <summary>
        /// A required editor with no selection gives one issue.
        /// </summary>
        public override ValidationIssue[] GetValidationIssues(object value, DataDescription data)
        {
            if (required && string.IsNullOrEmpty(value as string))
                return new ValidationIssue[] { new ValidationIssue(this, "A value must be selected.", "", BreakLevel.Fatal, data?.Name) };
            return base.GetValidationIssues(value, data);
        }
    
        /// <summary>
        /// Returns an empty array, never null, when no values were given and no property was found
        /// or the property returned null.
        /// </summary>
        protected virtual string[] GetValues(object target, MemberInformation member)
        {
            // If a values property name was given, look for the value.
            if (!String.IsNullOrWhiteSpace(valuesPropertyName))
            {
                // Both static and instance, public and non-public properties are searched; the
                // first property with that exact name wins.
                MemberInfo[] mis = target.GetType().FindMembers(MemberTypes.Property, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Static | BindingFlags.Instance, delegate(MemberInfo m, object crit)
                {
                    return m.Name == (string)crit && m is PropertyInfo;
                }, valuesPropertyName);

                if (mis != null && mis.Length > 0)
                {
                    PropertyInfo pi = (PropertyInfo)mis[0];
                    // Throws InvalidCastException if the property does not return a string array.
                    this.values = (string[])pi.GetValue(target,null);
                    if (values != null)
                        values = sortValues ? values.OrderBy(x => x).ToArray() : values.ToArray();
                }
            }

            return values ?? new string[0];
        }

        public override DataPair[] GetDropDownOptions(object target, MemberInformation member)
        {
            // Each value serves as both the key and the display text of its option.
            return GetValues(target, member).Select(val => new DataPair(val,val)).ToArray();
        }

    }

}
