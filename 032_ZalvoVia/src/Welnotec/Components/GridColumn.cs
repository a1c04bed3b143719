/*
 * Holds the design-time settings for grid columns and passes field data to the grid's property
 * editors. GridColumn stores one column's persisted settings, sorted into property-grid groups.
 * Computed flags control which properties are visible: IsDateTime, IsNumeric, IsCustomDateFormat
 * and ShowCustomValidationProperties. The setters raise change events for these flags whenever
 * their inputs change. Choosing a field through EditedField copies its name into FieldName and
 * Title, and takes the field's type name from the FieldTypes array, which runs parallel to Fields.
 * DefaultGroupingColumn selects one field from its own Fields list. The two editor attributes
 * build their data dictionaries from properties of the edited object, which they read by name.
 */
using NorbeTix.UI.Utilities;
using TorveNor;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Properties;
using TorveNor.Design.Properties.Attributes;
using TorveNor.Utilities.Data;
using TorveNor.Utilities.validation.Rules;
using System;
using System.Collections.Generic;
using System.Linq;
using System.ComponentModel;
using TorveNor.Design.Report;

namespace Welnotec.Components
{
    /// <summary>
    /// The three numbered categories name the groups that the PropertyClassification attributes
    /// below use. The validation properties use a separate group, named by CUSTOM_VALIDATION_NODE.
    /// </summary>
    [Writable]
    [ValidationRules]
    [CategoryClassification(0, "Field Information")]
    [CategoryClassification(1, "Column Information")]
    [CategoryClassification(2, "Formatting")]
    public class GridColumn : INotifyPropertyChanged
    {
        public GridColumn()
        {
        }

        string title;

        [WritableValue]
        [PropertyClassification(0, "Title", new string[] { "Column Information" })]
        [RequiredProperty("Column Title is required")]
        public string Title
        {
            get
            {
                return title;
            }
            set
            {
                // Raising Title lets listeners refresh the column's display text, because ToString
                // returns Title.
                title = value; OnPropertyChanged("Title");
            }
        }

        /// <summary>
        /// Hidden from the property grid. It is set through EditedField, and EditedField's getter
        /// falls back to it outside field edit mode.
        /// </summary>
        [WritableValue]
        [PropertyHidden]
        public string FieldName { get; set; }

        [WritableValue]
        [PropertyClassification(2, "Is Visible", new string[] { "Column Information" })]
        public bool IsVisible { get; set; }
        [WritableValue]
        [PropertyClassification(3, "Can Group", new string[] { "Column Information" })]
        public bool CanGroup { get; set; }

        bool canSort;
        [WritableValue]
        [PropertyClassification(4, "Can Sort", new string[] { "Column Information" })]
        public bool CanSort { get {
                return canSort;
            }
            set
            {
                // Notifies only when the value actually changes. OrderBy is hidden while CanSort
                // is false, so this event is what shows or hides it.
                if (canSort != value)
                {
                    canSort = value;
                    OnPropertyChanged("CanSort");
                }
            }
        }
        [WritableValue]
        [PropertyHidden]
        public bool IsEditable { get; set; }
        [WritableValue]
        [PropertyClassification(5, "Sort Order", new string[] { "Column Information" })]
        [PropertyHiddenByValue("CanSort", false)]
        public SortOrder OrderBy { get; set; }
        [WritableValue]
        [PropertyClassification(6, "Width", new string[] { "Column Information" })]
        public int Width { get; set; }
        [WritableValue]
        [PropertyHidden]
        public string FullTypeName { get; set; }
        /// <summary>
        /// Unlike its neighbours, this property has no WritableValue attribute. It switches
        /// EditedField's getter between the field being edited and the stored FieldName.
        /// </summary>
        [PropertyHidden]
        public bool InFieldEditMode { get; set; }

        [WritableValue]
        [PropertyClassification(6, "Is Read Only", new string[] { "Column Information" })]
        public bool IsReadOnly { get; set; }

        /// <summary>
        /// Taken from the field's data description; a nullable boolean column edits with a
        /// three-state check box.
        /// </summary>
        [WritableValue]
        [PropertyHidden]
        public bool CanBeNull { get; set; }

        [WritableValue]
        [PropertyHidden]
        public bool AllowUnsafeJavascript { get; set; }

        /// <summary>
        /// FieldTypes is read by index alongside Fields: the entry at position i is taken as the
        /// type name of Fields[i].
        /// </summary>
        [PropertyHidden]
        public string[] FieldTypes { get; set; }
        [PropertyHidden]
        public string[] Fields { get; set; }


        string editedField;
        [SelectStringEditor("Fields")]
        [RequiredProperty("Select field from list")]
        [PropertyClassification(0, "Field Name", new string[] { "Field Information" })]
        public string EditedField
        {
            get
            {
                // Example: outside edit mode with FieldName "Created", the getter returns
                // "Created" whatever editedField holds.
                if (InFieldEditMode) return editedField; else return FieldName;
            }
            set
            {
                editedField = value;
                // One choice sets three values, so picking a field also replaces any Title typed
                // earlier with the field name.
                FieldName = editedField;
                Title = editedField;
                // Array.IndexOf throws when Fields is null, so Fields must be filled before a
                // field is assigned. A name that is not in the list gives -1 and leaves
                // FullTypeName as it was.
                int index = Array.IndexOf(Fields, editedField);
                if (index >= 0)
                {
                    // Example: Fields {"Id","Created"} with FieldTypes
                    // {"System.Int32","System.DateTime"} and the choice "Created" gives index 1,
                    // so FullTypeName becomes "System.DateTime".
                    FullTypeName = FieldTypes[index];
                }

                OnPropertyChanged("EditedField");
                // The date and numeric format fields hide by IsDateTime and IsNumeric, so both are
                // raised after FullTypeName may have changed.
                OnPropertyChanged("IsDateTime");
                OnPropertyChanged("IsNumeric");
            }
        }


        /// <summary>
        /// Returns the column's Title as its display text; this is null until a title or a field is
        /// set.
        /// </summary>
        public override string ToString()
        {
            return Title;
        }


        [PropertyHidden]
        public bool IsDateTime
        {
            get
            {
                if (FullTypeName != null)
                {
                    // Type.GetType returns null instead of throwing when the name cannot be
                    // resolved. This happens, for example, when a type lives outside the core
                    // library and this assembly and its name is not assembly-qualified. Such a
                    // column counts as not date-time.
                    var type = Type.GetType(FullTypeName);
                    if (type != null)
                        return FormatUtilities.IsDateTime(type);
                }
                return false;
                
            }
        }

        [PropertyHidden]
        public bool IsNumeric
        {
            get
            {
                if (FullTypeName != null)
                {
                    // Resolves the type the same way as IsDateTime. A null or unresolvable name
                    // makes the column non-numeric, which hides NumericFormat.
                    var type = Type.GetType(FullTypeName);
                    if (type != null)
                        return FormatUtilities.IsNumber(type);
                }
                return false;
                
            }
        }




        //date time formatting info

        DateTimeFormat dateTimeFormat;
        [WritableValue]        
        [PropertyClassification(0, "Format", new string[] { "Formatting" })]
        [PropertyHiddenByValue("IsDateTime", (object)false)]
        public DateTimeFormat DateTimeFormat
        {
            get
            {
                return dateTimeFormat;
            }
            set
            {
                dateTimeFormat = value;
                // Only IsCustomDateFormat is raised, since that flag decides whether
                // CustomDateFormat is shown.
                OnPropertyChanged("IsCustomDateFormat");
            }
        }

        /// <summary>
        /// Example: a numeric column set to Other still gives false, because IsDateTime is false,
        /// so CustomDateFormat stays hidden.
        /// </summary>
        [PropertyHidden]
        public bool IsCustomDateFormat => DateTimeFormat == DateTimeFormat.Other && IsDateTime;

        string customDateFormat;

        [WritableValue]        
        [PropertyClassification(1, "Custom Date Format", new string[] { "Formatting" })]
        [PropertyHiddenByValue("IsCustomDateFormat", (object)false)]
        public string CustomDateFormat
        {
            get
            {
                return customDateFormat;
            }
            set
            {
                customDateFormat = value;
                OnPropertyChanged("CustomDateFormat");
            }
        }


        //number formatting



        NumberFormat numericFormat;
        /// <summary>
        /// Shown only for numeric columns. Its setter raises no notification.
        /// </summary>
        [WritableValue]        
        [PropertyClassification(0, "Format", new string[] { "Formatting" })]
        [PropertyHiddenByValue("IsNumeric", (object)false)]
        public NumberFormat NumericFormat
        {
            get
            {
                return numericFormat;
            }
            set
            {
                numericFormat = value;
            }
        }

        //text allignment
        bool allowTextAlignment;
        [WritableValue]        
        [PropertyClassification(1, "Allow Text Allignment", new string[] { "Formatting" })]
        public bool AllowTextAlignment
        {
            get
            {
                return allowTextAlignment;
            }
            set
            {
                allowTextAlignment = value;
                OnPropertyChanged("AllowTextAlignment");
                // TextAlignment is raised as well, because its visibility is tied to
                // AllowTextAlignment.
                OnPropertyChanged("TextAlignment");
            }
        }
        TextAlignment textAlignment;
        [WritableValue]        
        [PropertyClassification(2, "Text Alignment", new string[] { "Formatting" })]
        [PropertyHiddenByValue("AllowTextAlignment", (object)false)]
        public TextAlignment TextAlignment
        {
            get
            {
                return textAlignment;
            }
            set
            {
                textAlignment = value;
            }
        }


        //validations

        private const string CUSTOM_VALIDATION_NODE = "Validation";
        bool specifyCustomValidation;
        /// <summary>
        /// Its visibility follows ShowCustomValidationProperties. It in turn controls
        /// ValidationMesage, which is why its setter raises a notification.
        /// </summary>
        [PropertyHiddenByValue("ShowCustomValidationProperties", (object)true, false)]
        [WritableValue]
        [PropertyClassification(11, "Specify Custom Validation Message", new string[] { CUSTOM_VALIDATION_NODE })]
        public bool SpecifyCustomValidationMessage
        {
            get
            {
                return specifyCustomValidation;
            }
            set
            {
                specifyCustomValidation = value;
                OnPropertyChanged("SpecifyCustomValidationMessage");
            }
        }

        string validationMessage;
        /// <summary>
        /// Tied to both ShowCustomValidationProperties and SpecifyCustomValidationMessage, so the
        /// message editor depends on the column's editability and type as well as on the switch
        /// above.
        /// </summary>
        [PropertyHiddenByValue("ShowCustomValidationProperties", (object)true, false)]
        [PropertyHiddenByValue("SpecifyCustomValidationMessage", (object)true, false)]
        [WritableValue]
        [PropertyClassification(11, "Specify Custom Validation Message", new string[] { CUSTOM_VALIDATION_NODE })]
        public string ValidationMesage
        {
            get
            {
                return validationMessage;
            }
            set
            {
                validationMessage = value;
                OnPropertyChanged("ValidationMesage");
            }
        }
        /// <summary>
        /// Computed on each read. Example: an editable DateTime column gives true, while a
        /// non-editable column or a string column gives false.
        /// </summary>
        [PropertyHidden]
        public bool ShowCustomValidationProperties => IsEditable && (IsNumeric || IsDateTime);



        #region INotifyPropertyChanged Members

        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void OnPropertyChanged(string propertyName)
        {
            // With no subscribers the event is null and nothing is raised.
            if (PropertyChanged != null)
            {
                PropertyChanged(
                  this,
                  new PropertyChangedEventArgs(propertyName));
            }
        }               
        #endregion

        
    }



    /// <summary>
    /// Holds one default grouping field chosen from Fields. Fields is persisted but hidden, and
    /// supplies the select editor's choices.
    /// </summary>
    public class DefaultGroupingColumn : INotifyPropertyChanged
    {
        string defaultGroupingField;
        [WritableValue]        
        [PropertyHidden]
        public string[] Fields { get; set; }

        [WritableValue]
        [SelectStringEditor("Fields")]
        [RequiredProperty("Select field from list")]
        [PropertyClassification(0, "Field", new string[] { "Default Grouping" })]
        public string DefaultGroupingField
        {
            get
            {
                return defaultGroupingField;
            }
            set
            {
                defaultGroupingField = value; OnPropertyChanged("DefaultGroupingField");
            }
        }

        public override string ToString()
        {
            // Returns the chosen field name, which is null until one is set.
            return DefaultGroupingField;
        }

        #region INotifyPropertyChanged Members

        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(
                  this,
                  new PropertyChangedEventArgs(propertyName));
            }
        }
        #endregion
    }

    /// <summary>
    /// Supplies editor data: a field list read from the edited object by property name, plus a
    /// formatting switch.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Field, AllowMultiple = false)]
    class RowLinkTextEditorAttribute : PropertyEditorDataProviderAttribute
    {

        string fieldsPropertyName;
        bool allowFormatting;
        /// <summary>
        /// The base constructor receives an assembly-qualified editor type name and a second name.
        /// fieldsPropertyName names a property on the target; it is not the list itself.
        /// </summary>
        public RowLinkTextEditorAttribute(string fieldsPropertyName, bool allowFormatting = false) : base("Silverdark.Components.Editors.RowLinkTextEditor,Silverdark.Components, Version=1.0.0.0, Culture=neutral, PublicKeyToken=null", "RowLinkTextEditor")
        {
            this.fieldsPropertyName = fieldsPropertyName;
            this.allowFormatting = allowFormatting;
        }

        public override Dictionary<string, object> GetEditorData(object target, MemberInformation member)
        {
            
                var ret = new Dictionary<string, object>();

            // The list is read from the target when the editor data is requested, so it reflects
            // that property's current value.
            ret["fields"] = DataUtilities.GetValue(target, fieldsPropertyName);
            ret["allowFormatting"] = allowFormatting;

            return ret;
        }
    }


    /// <summary>
    /// Builds data for a column collection editor. Adding, deleting, editing and moving up or down
    /// are all enabled, and no array sort order is applied. Field names and type names come from
    /// two properties of the target, read by name.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Field, AllowMultiple = false)]
    class GridColumnEditorAttribute : PropertyEditorDataProviderAttribute
    {

        string fieldsPropertyName;
        string fieldTypesPropertyName;
        public GridColumnEditorAttribute(string fieldsPropertyName,string fieldTypesPropertyName) : base("Silverdark.Components.Editors.GridColumnEditor,Silverdark.Components, Version=1.0.0.0, Culture=neutral, PublicKeyToken=null")
        {
            this.fieldsPropertyName = fieldsPropertyName;
            this.fieldTypesPropertyName = fieldTypesPropertyName;
        }

        public override Dictionary<string, object> GetEditorData(object target, MemberInformation member)
        {
            
            var ret = new Dictionary<string, object>();

            ret["DisableAdd"] = false;
            ret["DisableDelete"] = false;
            ret["DisableEdit"] = false;
            ret["DisableMoveUpDown"] = false;
            ret["SortOrder"] = ArraySortOrder.None;
            ret["fields"] = DataUtilities.GetValue(target, fieldsPropertyName);
            ret["types"] = DataUtilities.GetValue(target, fieldTypesPropertyName);

            return ret;
        }
    }
}
