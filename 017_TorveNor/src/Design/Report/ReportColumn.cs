/*
 * Holds one report column's settings as a property bag whose stored members are marked
 * WritableValue. The field-based constructors seed the title and the sort and group abilities from
 * ReportFieldData, and the derived members read through FieldData or InlineField, preferring the
 * inline field when one is set. Only Title raises PropertyChanged, so other settings changed in
 * code are not announced to bound views.
 */
using System;
using System.ComponentModel;
using NorbeTix.UI.Utilities;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Flow.Mapping;
using TorveNor.Design.Report.InlineFields;
using TorveNor.Utilities;
using TorveNor.Utilities.Data;

namespace TorveNor.Design.Report
{
    /// <summary>
    /// One column of a report definition: the field it shows, its title, sort, width, format and
    /// colouring. A column made from a field takes the field's display name and its sort and group
    /// abilities.
    /// </summary>
    [Writable]
    public class ReportColumn : INotifyPropertyChanged
    {
        private string title;
        /// <summary>
        /// Visible, IncludeInPrint and CanFilter start true; every other flag starts false.
        /// </summary>
        private bool visible = true;
        private bool includeInPrint = true;
        private bool canFilter = true;

        public event PropertyChangedEventHandler PropertyChanged;

        public ReportColumn()
        {
            // Each new column gets a fresh Guid string as Id, including columns built through the
            // other constructors, which chain here.
            this.Id = Guid.NewGuid().ToString();
        }

        public ReportColumn(ReportFieldData fieldData)
            : this()
        {
            this.FieldData = fieldData;
            // A null field leaves Title null and CanSort and CanGroup false.
            if (fieldData != null)
            {
                this.Title = fieldData.DefaultDisplayName;
                this.CanSort = fieldData.CanSort;
                this.CanGroup = fieldData.CanGroup;
            }
        }

        public ReportColumn(string title, ReportFieldData fieldData, double width, SortOrder sortingOrder)
            : this(fieldData)
        {
            // The given title replaces the field's display name set by the chained constructor,
            // even when it is null.
            this.Title = title;
            this.Width = width;
            this.SortingOrder = sortingOrder;
        }

        [WritableValue]
        public string Id { get; set; }

        [WritableValue]
        public string Title
        {
            get { return this.title; }
            set
            {
                // Assigning the same title again raises no event.
                if (this.title != value)
                {
                    this.title = value;
                    OnPropertyChanged(nameof(Title));
                }
            }
        }

        [WritableValue]
        public ReportFieldData FieldData { get; set; }

        /// <summary>
        /// The name of the field this column shows; null when the column has no field.
        /// </summary>
        public string FieldName
        {
            get { return this.FieldData?.Name; }
        }

        [WritableValue]
        public string DataSource { get; set; }

        [WritableValue]
        public InlineField InlineField { get; set; }

        [WritableValue]
        public double Width { get; set; }

        [WritableValue]
        public bool IsResponsive { get; set; }

        [WritableValue]
        public SortOrder SortingOrder { get; set; }

        [WritableValue]
        public string[] SpecificValueSort { get; set; }

        [WritableValue]
        public string FilterText { get; set; }

        [WritableValue]
        public TextAlignment Alignment { get; set; }

        [WritableValue]
        public TextWrapping Wrapping { get; set; }

        [WritableValue]
        public bool OverrideFont { get; set; }

        [WritableValue]
        public LabelAttributes FontAttributes { get; set; }

        [WritableValue]
        public string CssClassName { get; set; }

        [WritableValue]
        public bool CanSort { get; set; }

        [WritableValue]
        public bool CanGroup { get; set; }

        [WritableValue]
        public bool CanFilter
        {
            get { return this.canFilter; }
            set { this.canFilter = value; }
        }

        [WritableValue]
        public bool Visible
        {
            get { return this.visible; }
            set { this.visible = value; }
        }

        [WritableValue]
        public bool IncludeInPrint
        {
            get { return this.includeInPrint; }
            set { this.includeInPrint = value; }
        }

        [WritableValue]
        public bool IsLink { get; set; }

        [WritableValue]
        public bool IsDefaultActionLink { get; set; }

        [WritableValue]
        public NumberFormat NumericFormat { get; set; }

        [WritableValue]
        public NumberFormatOptions FormatOptions { get; set; }

        [WritableValue]
        public bool SendDataAsFilterChangeSource { get; set; }

        [WritableValue]
        public string FilterChangeSourceName { get; set; }

        [WritableValue]
        public bool UseRowColoring { get; set; }

        [WritableValue]
        public ReportRuleColor[] ColorRules { get; set; }

        /// <summary>
        /// The edit context the designer uses for this column.
        /// </summary>
        public string RemoteContextId { get; set; }

        /// <summary>
        /// RemoteContextId, this flag and the next two carry no WritableValue attribute, unlike the
        /// column's settings above.
        /// </summary>
        public bool HideAdvancedProperties { get; set; }

        public bool IsHideFieldNameProperty { get; set; }

        public bool IsAdjustedColumnProperties { get; set; }

        public bool IsNumericType
        {
            // Nullable types are unwrapped first, so an int? field counts as numeric just as an
            // int field does.
            get { return this.FieldData?.DataType != null && (Nullable.GetUnderlyingType(this.FieldData.DataType) ?? this.FieldData.DataType).IsNumeric(); }
        }

        public bool IsDateTimeType
        {
            // The same unwrapping makes DateTime? count as a date; any other type, such as
            // DateTimeOffset, does not.
            get { return this.FieldData?.DataType != null && (Nullable.GetUnderlyingType(this.FieldData.DataType) ?? this.FieldData.DataType) == typeof(DateTime); }
        }

        /// <summary>
        /// The type of the column's values: the inline field's type, else the field's; null when
        /// neither is set.
        /// </summary>
        public Type ColumnType
        {
            // An inline field wins even when its DataType is null; the column's field is then not
            // consulted.
            get { return this.InlineField != null ? this.InlineField.DataType : this.FieldData?.DataType; }
        }

        public void ResetSorting()
        {
            // Only the direction is cleared; SpecificValueSort stays as it was.
            this.SortingOrder = SortOrder.None;
        }

        /// <summary>
        /// Describes the column's value as flow data, named by the column title.
        /// </summary>
        public DataDescription GetDataDescription()
        {
            // Same precedence as ColumnType, but a missing type falls back to string and a missing
            // title to the field name, so the description always has a type.
            Type type = this.InlineField != null ? this.InlineField.DataType : this.FieldData?.DataType;
            return new DataDescription(type ?? typeof(string), this.Title ?? this.FieldName);
        }

        private void OnPropertyChanged(string propertyName)
        {
            // Nothing happens when no handler is subscribed.
            this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
