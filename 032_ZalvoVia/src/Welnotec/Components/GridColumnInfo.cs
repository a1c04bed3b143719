/*
 * Describes a grid column in the shape written to JSON, along with option objects for editing and
 * formatting. GridColumnInfo carries a column's flags, width, names, sort settings, alignment,
 * data type and culture. Its edit options are held through IGridColumnEditOptions, and link
 * formatting through GridColumnFormatOptions. Edit options come in three shapes: a pair of custom
 * element and value names, a date variant that adds display and date formats taken from a culture,
 * and an enum variant holding one values string. Explicit JsonProperty names fix the keys of these
 * option objects.
 */
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Report;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace Welnotec.Components
{
    /// <summary>
    /// Properties are written in camelCase; for example, SortingOrder becomes sortingOrder and
    /// Editoptions becomes editoptions.
    /// </summary>
    [Writable]
    [JsonObject(NamingStrategyType = typeof(CamelCaseNamingStrategy), ItemTypeNameHandling = TypeNameHandling.Objects)]
    public class GridColumnInfo
    {
        [WritableValue] public string Name { get; set; }
        [WritableValue] public bool Editable { get; set; }
        [WritableValue] public bool Hidden { get; set; }
        [WritableValue] public int Width { get; set; }
        [WritableValue] public bool Sortable { get; set; }
        [WritableValue] public bool AllowGroup { get; set; }
        [WritableValue] public string Edittype { get; set; }
        [WritableValue] public bool AllowSort { get; set; }
        [WritableValue] public string Align { get; set; }
        [WritableValue] public bool Title { get; set; }
        [WritableValue] public SortOrder SortingOrder { get; set; }
        [WritableValue] public string FieldName { get; set; }
        [WritableValue] public string SortType { get; set; }
        [WritableValue] public bool Key { get; set; }
        [WritableValue] public bool Resizable { get; set; }
        [WritableValue] public bool AllowFilter { get; set; }

        /// <summary>
        /// Typed as the interface so that any options class can be stored here. TypeNameHandling
        /// None on this property keeps type names out of its JSON.
        /// </summary>
        [WritableValue]
        [JsonProperty(TypeNameHandling = TypeNameHandling.None)]
        public IGridColumnEditOptions Editoptions { get; set; }
        [WritableValue] public GridColumnFormatOptions Formatoptions { get; set; }

        [WritableValue] public string DataType { get; set; }

        [WritableValue] public string ColumnName { get; set; }
        [WritableValue] public string CultureName { get; set; }

        [WritableValue]
        public string Classes { get; set; }

        [WritableValue]
        public string Label { get; set; }

        [WritableValue]
        public bool HasCustomValidationMessage { get; set; }

        [WritableValue]
        public string CustomValidationMessage { get; set; }
    }

    [Writable]
    public class GridColumnEditOptions : IGridColumnEditOptions
    {
        public GridColumnEditOptions()
        {
        }

        /// <summary>
        /// The two names are written under the keys custom_element and custom_value.
        /// </summary>
        public GridColumnEditOptions(string customElement, string customValue)
        {
            this.CustomElement = customElement;
            this.CustomValue = customValue;
        }

        [WritableValue]
        [JsonProperty("custom_element")]
        public string CustomElement { get; set; }
        [WritableValue]
        [JsonProperty("custom_value")]
        public string CustomValue { get; set; }
    }

    [Writable]
    public class GridColumnDateEditOptions : GridColumnEditOptions
    {
        private const string CUSTOM_ELEMENT = "datePickerEle";
        private const string CUSTOM_VALUE = "datePickerValue";

        public GridColumnDateEditOptions()
        {
        }

        /// <summary>
        /// Passes fixed element and value names to the base, then works out the date formats from
        /// the culture.
        /// </summary>
        public GridColumnDateEditOptions(string displayFormat, System.Globalization.CultureInfo culture)
            : base("datePickerEle", "datePickerValue")
        {
            this.DateFormat = TorveNor.Utilities.Data.CultureHelper.GetDateTimeFormat(TorveNor.Utilities.Data.DateTimeFormat.Short, culture);
            // DateFormat is the culture's short date pattern from CultureHelper. A null or empty
            // displayFormat falls back to it, so the two match unless a display format is given.
            this.DisplayFormat = string.IsNullOrEmpty(displayFormat) ? DateFormat : displayFormat;
        }

        [WritableValue]
        [JsonProperty("displayFormat")]
        public string DisplayFormat { get; set; }
        [WritableValue]
        [JsonProperty("dateFormat")]
        public string DateFormat { get; set; }
        [WritableValue]
        [JsonProperty("showOnlyDatePicker")]
        public bool ShowOnlyDatePicker { get; set; }
    }

    [Writable]
    public class GridColumnEnumEditOptions : IGridColumnEditOptions
    {
        public GridColumnEnumEditOptions()
        {
        }

        /// <summary>
        /// The enum values are kept as one string and written under the key value.
        /// </summary>
        public GridColumnEnumEditOptions(string enumValues)
        {
            this.EnumValues = enumValues;
        }

        [WritableValue]
        [JsonProperty("value")]
        public string EnumValues { get; set; }
    }

    [Writable]
    public class GridColumnFormatOptions
    {
        public GridColumnFormatOptions()
        {
        }

        /// <summary>
        /// Link options for a column: a base link URL and a target, written as baseLinkUrl and
        /// target.
        /// </summary>
        public GridColumnFormatOptions(string baseLinkUrl, string target)
        {
            this.BaseLinkUrl = baseLinkUrl;
            this.Target = target;
        }

        [WritableValue]
        [JsonProperty("baseLinkUrl")]
        public string BaseLinkUrl { get; set; }
        [WritableValue]
        [JsonProperty("target")]
        public string Target { get; set; }
    }
}
