/*
 * Describes how one CSV column maps onto a property of the output data type, and checks that
 * mapping for a property grid. Choosing Name looks the name up in NamesList and takes the type at
 * the same index of PropertiesTypes. The PropertyType setter then resets the default value, the
 * nullability flags and date/time detection, so NamesList and PropertiesTypes must be filled
 * before Name is set. Setters raise PropertyChanged for each grid property derived from them.
 * GetValidationIssues re-checks the name, the default value against the type's converter, and the
 * date/time format choices.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using TorveNor.Design.ConfigurationStorage;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Properties;
using System.Linq;
using TorveNor.ServiceLayer;

namespace TorveNor.Design.Flow.CoreSteps.CSV
{
    /// <summary>
    /// Each instance holds the settings of one column; Order is its position, and most of the
    /// remaining state follows from the chosen property.
    /// </summary>
    [Serializable]
    [Writable]
    [CategoryClassification(1, new[] { "Column" })]
    [CategoryClassification(3, new[] { "Property" })]
    [CategoryClassification(5, new[] { "Missing Value Handling" })]
    public class ColumnMapping : INotifyPropertyChanged, IValidationSource
    {
        [WritableValue]
        private String defaultValue = String.Empty;

        [WritableValue]
        private String name;

        [WritableValue]
        private Type propertyType;

        [WritableValue]
        private bool skip;

        [WritableValue]
        private bool canBeNull;

        [WritableValue]
        private bool setValueNull;

        [WritableValue]
        private bool isDateTimeColumn;

        [WritableValue]
        private bool overrideDefaultDateTimeFormat;

        // Not marked WritableValue, so it is rebuilt on first access through FormatsDictionary
        // rather than stored.
        private Dictionary<String, String> formatsDictionary;

        // Holds one FormatsDictionary key, including the "Custom" key that switches to
        // customDateTimeFormatString.
        [WritableValue]
        private String dateTimeFormat;

        [WritableValue]
        private String customDateTimeFormatString;

        /// <summary>
        /// Initalizes a new instance of the <see cref="ColumnMapping"/> class.
        /// </summary>
        public ColumnMapping()
        {
        }

        // Column position shown by ColumnData and ToString and quoted in validation messages.
        [PropertyHidden, WritableValue]
        public Int32 Order { get; set; }

        [PropertyHiddenByValue("Skip", true, true)]
        [SelectStringEditor("NamesList", SelectStringEditorType.DropdownList, true)]
        [PropertyClassification(new[] { "Property" }, 0)]
        public String Name
        {
            get
            {
                return name;
            }
            set
            {
                // The raw value is stored first and cleared again below when NamesList does not
                // contain it.
                name = value;
                // A null NamesList counts as empty, so every name is rejected until the list is
                // set.
                var names = new List<String>(NamesList ?? new String[] { });

                // IndexOf matches exact, case-sensitive strings, and the same index picks the type
                // from PropertiesTypes, so both arrays must be parallel. Example: NamesList {"Id",
                // "Created"} with PropertiesTypes {int, DateTime} and Name "Created" gives index 1
                // and PropertyType DateTime.
                int index = names.IndexOf(name);

                if (index == -1)
                {
                    // An unknown name leaves the column without a name and type, which
                    // GetValidationIssues reports as fatal unless the column is skipped.
                    name = null;
                    PropertyType = null;
                }
                else
                    PropertyType = this.PropertiesTypes[index];

                OnPropertyChanged("Name");
                // ColumnData is raised as well because validation reports an unnamed column
                // against ColumnData.
                OnPropertyChanged("ColumnData");
            }
        }

        [PropertyHidden(true)]
        [WritableValue]
        public String[] NamesList { get; set; }

        [PropertyHiddenByValue("Skip", true, true)]
        [PropertyClassification(new[] { "Property" }, "Property Type", 1)]
        [PropertyEditor("Silverdark.Editors.DisplayStringEditor, Silverdark.Editors, Version=1.0.0.0, Culture=neutral, PublicKeyToken=null", "DisplayStringEditor")]
        public String PropertyTypeAsString
        {
            get
            {
                // Text shown in place of a type name until a valid Name has set PropertyType.
                if (PropertyType == null)
                    return "Select value for Name";
                // For Nullable<int> this returns "Nullable<Int32>"; for string it returns
                // "String".
                return GetColumnType() == ColumnType.Nullable
                    ? String.Format("Nullable<{0}>", Nullable.GetUnderlyingType(PropertyType).Name)
                    : PropertyType.Name;
            }
            // Assignments are discarded; the text always comes from PropertyType.
            set
            {
                //readonly
            }
        }

        [PropertyHiddenByValue("Skip", true, true)]
        [PropertyHiddenByValue("PropertyType", null, true)]
        [PropertyHiddenByValue("SetValueNull", false, false)]
        [PropertyClassification(2, "Use this value if source is empty", new[] { "Missing Value Handling" })]
        public String DefaultValue
        {
            get
            {
                // Unless SetValueNull asks for null, a null default is replaced with an empty
                // string on read and kept that way.
                if (!SetValueNull && defaultValue == null)
                    defaultValue = string.Empty;
                return defaultValue;
            }
            set
            {
                // Trimming means "  42 " is stored and validated as "42"; null stays null.
                defaultValue = value == null ? null : value.Trim();
                OnPropertyChanged("DefaultValue");
            }
        }

        [PropertyHidden]
        public Type PropertyType
        {
            get
            {
                return propertyType;
            }
            set
            {
                // Reassigning the same type returns early, so a user-edited default is not reset.
                if (propertyType == value)
                    return;

                propertyType = value;
                if (propertyType != null)
                {
                    // UpdateDefaultValue runs on the new propertyType field before the date check,
                    // and does nothing while Skip is true.
                    UpdateDefaultValue();
                    isDateTimeColumn = CheckIfIsDateTimeColumn();
                }
                else
                {
                    // Without a type there is nothing to default or to parse as a date, so those
                    // settings are cleared.
                    defaultValue = null;
                    isDateTimeColumn = false;
                    overrideDefaultDateTimeFormat = false;
                }

                // Dependent grid properties are hidden by IsDateTimeColumn and PropertyType, so
                // both are announced along with the displayed type text.
                OnPropertyChanged("IsDateTimeColumn");
                OnPropertyChanged("PropertyType");
                OnPropertyChanged("PropertyTypeAsString");
            }
        }

        // Returns true for DateTime and Nullable<DateTime> only; any other type, including
        // DateTimeOffset, gives false.
        private bool CheckIfIsDateTimeColumn()
        {
            if (propertyType == null)
            {
                return false;
            }

            bool resultValue = false;

            if (propertyType.IsValueType && typeof (DateTime) == propertyType)
            {
                resultValue = true;
            }
            else if (propertyType.IsGenericType &&
                     propertyType.GetGenericTypeDefinition().Equals(typeof (Nullable<>)) &&
                     Nullable.GetUnderlyingType(propertyType) == typeof (DateTime))
            {
                resultValue = true;
            }

            return resultValue;
        }

        // Parallel to NamesList: the entry at each index is the type of the property named at that
        // index.
        [PropertyHidden, WritableValue]
        public Type[] PropertiesTypes { get; set; }

        [PropertyClassification(new[] { "Column" }, "Number", 0)]
        [PropertyEditor("Silverdark.Editors.DisplayStringEditor, Silverdark.Editors, Version=1.0.0.0, Culture=neutral, PublicKeyToken=null", "DisplayStringEditor")]
        [WritableValue]
        public String ColumnData
        {
            get
            {
                return Order.ToString();
            }
            // The assigned value is ignored because the text always comes from Order; only a
            // change notification is raised.
            set
            {
                OnPropertyChanged("ColumnData");
            }
        }

        [PropertyClassification(new[] { "Column" }, 1)]
        public bool Skip
        {
            get
            {
                return skip;
            }
            set
            {
                // ColumnData is raised too because skipping changes whether an empty Name counts
                // as an error on that property.
                skip = value;
                OnPropertyChanged("ColumnData");
                OnPropertyChanged("Skip");
            }
        }

        public override string ToString()
        {
            // With Order 7: skipped gives "COL 007 -> [SKIP]", Name "Created" gives "COL 007 ->
            // Created", and no name gives "COL 007 -> Invalid Mapping". D3 pads to three digits
            // but does not cut longer numbers.
            var mapToString = Skip
                ? "[SKIP]"
                : string.IsNullOrEmpty(Name) ? "Invalid Mapping" : string.Format("{0}", Name);
            return string.Format("COL {0:D3} -> {1}", Order, mapToString);
        }

        /// <summary>
        /// Update default value depending on type
        /// </summary>
        private void UpdateDefaultValue()
        {
            // Skipped columns keep their current default and nullability flags.
            if (Skip || propertyType == null)
                return;

            ColumnType columnType = GetColumnType();

            // Nullable and reference types can hold null, so null becomes the default and the
            // column allows it.
            if (columnType == ColumnType.Nullable || columnType == ColumnType.Reference)
            {
                defaultValue = null;
                CanBeNull = true;
            }
            else
            {
                // The type's default instance as text: int gives "0" and bool gives "False", while
                // the DateTime text depends on the current culture.
                defaultValue = Activator.CreateInstance(propertyType).ToString();
                // Setting CanBeNull also sets SetValueNull, so both flags follow the type here.
                CanBeNull = false;
            }
            OnPropertyChanged("DefaultValue");
        }

        [PropertyClassification(
            1, "Can Be Null/Empty", new[] { "Missing Value Handling" })]
        public bool CanBeNull
        {
            get
            {
                return canBeNull;
            }
            set
            {
                canBeNull = value;
                // Changing CanBeNull overwrites SetValueNull with the same value; SetValueNull
                // differs only if it is set afterwards.
                SetValueNull = value;
                OnPropertyChanged("CanBeNull");
            }
        }

        [PropertyHidden]
        [PropertyClassification(
            1, "Value = NULL", new[] { "Missing Value Handling" })]
        public bool SetValueNull
        {
            get
            {
                return setValueNull;
            }
            set
            {
                setValueNull = value;
                OnPropertyChanged("SetValueNull");
            }
        }

        // Classifies propertyType for default-value and validation handling.
        private ColumnType GetColumnType()
        {
            if (propertyType == null)
            {
                return ColumnType.None;
            }
            // Checked before IsValueType because Nullable<T> is itself a value type and would
            // otherwise be classed as Value.
            if (propertyType.IsGenericType && propertyType.GetGenericTypeDefinition().Equals(typeof(Nullable<>)))
            {
                return ColumnType.Nullable;
            }
            return propertyType.IsValueType ? ColumnType.Value : ColumnType.Reference;
        }

        /// <summary>
        /// Use this property to get to know whether particular column contains DateTime value. If so - user may proceed with 
        /// creating specific date/time format.
        /// </summary>
        [PropertyHidden]
        public bool IsDateTimeColumn
        {
            get
            {
                // The flag is computed in the PropertyType setter, and assignments below are
                // ignored.
                return isDateTimeColumn;
            }

            set
            {
            }
        }

        /// <summary>
        /// This property is being used to toggle between default date/time format and the one that is speficied for a particular column
        /// </summary>
        [PropertyHiddenByValue("IsDateTimeColumn", true, false)]
        [PropertyHiddenByValue("Skip", true, true)]
        [PropertyHiddenByValue("PropertyType", null, true)]
        [PropertyClassification(new[] { "Property" }, "Specify Date/Time Format", 3)]
        public bool OverrideDefaultDateTimeFormat
        {
            get { return overrideDefaultDateTimeFormat; }
            set
            {
                // Has an effect in validation only when IsDateTimeColumn is also true.
                overrideDefaultDateTimeFormat = value;
                OnPropertyChanged("OverrideDefaultDateTimeFormat");
            }
        }

        /// <summary>
        /// Shows description by default
        /// </summary>
        [PropertyHiddenByValue("Skip", true, true)]
        [PropertyHiddenByValue("IsDateTimeColumn", true, false)]
        [PropertyHiddenByValue("PropertyType", null, true)]
        [PropertyHiddenByValue("OverrideDefaultDateTimeFormat", false, true)]
        [PropertyClassification(new[] { "Property" }, "Description", 5)]
        [PropertyEditor("Silverdark.Editors.DisplayStringEditor, Silverdark.Editors, Version=1.0.0.0, Culture=neutral, PublicKeyToken=null", "DisplayStringEditor")]
        public String DateTimeFormatInfo
        {
            get
            {
                String result;
                // The null check is needed because Dictionary.TryGetValue throws on a null key. An
                // unset or unknown format yields an empty string, which validation treats as no
                // format chosen.
                return (this.DateTimeFormat != null &&
                        FormatsDictionary.TryGetValue(this.DateTimeFormat, out result))
                    ? result
                    : String.Empty;
            }
            set { }
        }

        /// <summary>
        /// Dictionary where we store human-readable name and format specifier itself
        /// Format specifier is used to parse DateTime in CSV file/InputStream
        /// Human-readable names and descriptions are being used by UI to update values in Label/EditorBox.
        /// User may specify custom format string as well. In this case FormatDescription will be overwritten with custom format specifier while Format will stay the same.
        /// </summary>
        [PropertyHidden]
        public Dictionary<String, String> FormatsDictionary
        {
            get
            {
                // Built once per instance on first read. Keys are .NET custom date/time format
                // strings plus "Custom", and values are descriptions whose parts are separated by
                // Environment.NewLine.
                return formatsDictionary ?? 
                       (formatsDictionary = new Dictionary<String, String>
                                          {
                                              // yy - two-digit year; yyyy - four-digit year; dd - two-digit day; d - one- or two-digit day; M - one- or two-digit month; MM - two-digit month
                                              { "M/d/yyyy"  , "[one- or two-digit month]" + System.Environment.NewLine + "/" + System.Environment.NewLine + "[one- or two-digit day]"   + System.Environment.NewLine + "/" + System.Environment.NewLine + "[4-digit year]" },
                                              { "d/M/yyyy"  , "[one- or two-digit day]"   + System.Environment.NewLine + "/" + System.Environment.NewLine + "[one- or two-digit month]" + System.Environment.NewLine + "/" + System.Environment.NewLine + "[4-digit year]" },
                                              { "yyyy/M/d"  , "[four-digit year]"         + System.Environment.NewLine + "/" + System.Environment.NewLine + "[one- or two-digit month]" + System.Environment.NewLine + "/" + System.Environment.NewLine + "[one- or two-digit day]" },
                                              { "yyyy/d/M"  , "[four-digit year]"         + System.Environment.NewLine + "/" + System.Environment.NewLine + "[one- or two-digit day]"   + System.Environment.NewLine + "/" + System.Environment.NewLine + "[one- or two-digit month]" },
                                              { "M-d-yyyy"  , "[one- or two-digit month]" + System.Environment.NewLine + "-" + System.Environment.NewLine + "[one- or two-digit day]"   + System.Environment.NewLine + "-" + System.Environment.NewLine + "[4-digit year]" },
                                              { "d-M-yyyy"  , "[one- or two-digit day]"   + System.Environment.NewLine + "-" + System.Environment.NewLine + "[one- or two-digit month]" + System.Environment.NewLine + "-" + System.Environment.NewLine + "[4-digit year]" },
                                              { "yyyy-M-d"  , "[four-digit year]"         + System.Environment.NewLine + "-" + System.Environment.NewLine + "[one- or two-digit month]" + System.Environment.NewLine + "-" + System.Environment.NewLine + "[one- or two-digit day]" },
                                              { "yyyy-d-M"  , "[four-digit year]"         + System.Environment.NewLine + "-" + System.Environment.NewLine + "[one- or two-digit day]"   + System.Environment.NewLine + "-" + System.Environment.NewLine + "[one- or two-digit month]" },
                                              { "yyyyMMd"   , "[four-digit year]"         + System.Environment.NewLine + "[two-digit month]"  + System.Environment.NewLine + "[one- or two-digit day]" },
                                              { "yyyyddM"   , "[four-digit year]"         + System.Environment.NewLine + "[two-digit day]"    + System.Environment.NewLine + "[one- or two-digit month]" },
                                              { "ddMMyyyy"  , "[two-digit day]"           + System.Environment.NewLine + "[two-digit month]"  + System.Environment.NewLine + "[four-digit year]" },
                                              { "MMddyyyy"  , "[tow-digit month]"         + System.Environment.NewLine + "[two-digit day]"    + System.Environment.NewLine + "[four-digit year]" },
                                              { "Custom"    , "yy: two-digit year"        + System.Environment.NewLine + "yyyy: four-digit year" + System.Environment.NewLine + "dd: two-digit day" + System.Environment.NewLine + "d: one- or two-digit day" + System.Environment.NewLine + "M: one- or two-digit month" + System.Environment.NewLine + "MM: two-digit month" }
                                          }
                               );
            }
            // Assignments are discarded, so the table always comes from the code above.
            set { }
        }

        [PropertyHidden(true)]
        public String[] DefaultDateFormats
        {
            // Supplies the dropdown choices for DateTimeFormat, including "Custom".
            get { return FormatsDictionary.Keys.ToArray(); }
            set { }
        }

        /// <summary>
        /// Shows DateTime Format Specifier
        /// </summary>
        [PropertyHiddenByValue("Skip", true, true)]
        [PropertyHiddenByValue("IsDateTimeColumn", true, false)]
        [PropertyHiddenByValue("PropertyType", null, true)]
        [PropertyHiddenByValue("OverrideDefaultDateTimeFormat", false, true)]
        [PropertyClassification(new[] { "Property" }, "Date/Time Format", 5)]
        [SelectStringEditor("DefaultDateFormats", SelectStringEditorType.DropdownList, true)]
        public String DateTimeFormat
        {
            get { return this.dateTimeFormat; }
            set
            {
                this.dateTimeFormat = value;
                OnPropertyChanged("DateTimeFormat");
                // DateTimeFormatInfo is derived from this value, so it is announced as well.
                OnPropertyChanged("DateTimeFormatInfo");
            }
        }

        /// <summary>
        /// Shows EditBox with format which is defined in previous property.
        /// </summary>
        [PropertyHiddenByValue("Skip", true, true)]
        [PropertyHiddenByValue("IsDateTimeColumn", true, false)]
        [PropertyHiddenByValue("PropertyType", null, true)]
        [PropertyHiddenByValue("OverrideDefaultDateTimeFormat", false, true)]
        [PropertyHiddenByValue("DateTimeFormat", "Custom", false)]
        [PropertyClassification(new[] { "Property" }, "Custom Date/Time Format", 6)]
        public String CustomDateTimeFormatString
        {
            get { return this.customDateTimeFormatString; }
            set
            {
                this.customDateTimeFormatString = value;
                OnPropertyChanged("CustomDateTimeFormatString");
            }
        }

        // Collects every problem rather than stopping at the first, and ties most issues to the
        // property they concern.
        public ValidationIssue[] GetValidationIssues()
        {
            var values = new List<ValidationIssue>();
            if (String.IsNullOrEmpty(Name) && !Skip)
                values.Add(new ValidationIssue(this, "Column mapping is not valid", String.Empty, BreakLevel.Fatal, "ColumnData"));

            // This check does not depend on Skip, so even a skipped column reports an empty
            // NamesList.
            if (NamesList == null || NamesList.Length == 0)
                values.Add(new ValidationIssue("No suitable properties found in output data type"));

            if ((!Skip) && propertyType != null)
            {

                ColumnType columnType = GetColumnType();
                // Value types always get their default checked; nullable and reference types only
                // when a non-null default was given.
                if (ColumnType.Value == columnType || defaultValue != null)
                {
                    try
                    {
                        // The default text is converted with the invariant culture, so "1.5"
                        // passes for double but "1,5" fails. When no converter is found, creating
                        // an instance stands in for the check.
                        TypeConverter typeConverter = TypeDescriptor.GetConverter(propertyType);
                        if (typeConverter == null)
                            Activator.CreateInstance(propertyType);
                        else
                            typeConverter.ConvertFromInvariantString(defaultValue);
                    }
                    catch (Exception exception)
                    {
                        // Example for Order 3, type Int32 and default "abc": "COL 3. Cannot use
                        // 'abc' as default value for type 'Int32'. Error: " followed by the
                        // converter's message.
                        var errorString = String.Format("COL {3}. Cannot use '{0}' as default value for type '{1}'. Error: {2}", defaultValue, PropertyTypeAsString, exception.Message, Order);
                        values.Add(new ValidationIssue(this, errorString, null, BreakLevel.Fatal, "DefaultValue"));
                    }
                }

                // CSVImport (Advanced) - Validation
                if (IsDateTimeColumn && OverrideDefaultDateTimeFormat)
                {
                    // With "Custom" the custom string must be non-empty. Otherwise the chosen key
                    // must have a description, which fails when no format or an unknown one is
                    // selected. A filled custom string passes because "Custom" has a description.
                    if (DateTimeFormat == "Custom" && String.IsNullOrEmpty(CustomDateTimeFormatString))
                    {
                        values.Add(new ValidationIssue(this, String.Format("COL {0}. Custom Date/Time Format string cannot be empty", Order), null, BreakLevel.Fatal, "CustomDateTimeFormatString"));
                    }
                    else if (String.IsNullOrEmpty(DateTimeFormatInfo))
                    {
                        values.Add(new ValidationIssue(this, String.Format("COL {0}. Select one of default date formats or provide custom format string", Order), null, BreakLevel.Fatal, "DateTimeFormat"));
                    }
                }
            }

            return values.ToArray();
        }

        /// <summary>
        /// Occurs when a property value changes.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Occurs when property changes.
        /// </summary>
        /// <param name="propertyName">Name of the property.</param>
        protected void OnPropertyChanged(string propertyName)
        {
            // Nothing is raised when no handler is attached.
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }

        #region On Save/Read - Empty Methods

        public void Read(ReadStream stream)
        {
        }

        public void Save(WriteStream stream)
        {
        }

        #endregion

        // None occurs only when PropertyType is null; the other three come from GetColumnType.
        private enum ColumnType
        {
            None = 0,
            Nullable = 1,
            Value = 2,
            Reference = 3,
        }
    }
}
