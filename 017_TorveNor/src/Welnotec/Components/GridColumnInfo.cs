/*
 * Defines the column settings that configure a grid and are sent to the client. GridColumnInfo
 * carries per-column flags, sizes and names, while Editoptions and Formatoptions hold nested
 * objects for editing and for link formatting. Edit options vary through IGridColumnEditOptions,
 * with date, boolean and enum variants, and their JsonProperty names set the client-side keys. The
 * formatter subclasses add a formatter name and, for numbers, a number format and symbols.
 */
using System;
using System.Linq;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Properties;
using TorveNor.Design.Report;
using TorveNor.Utilities.Data;
using Newtonsoft.Json;

namespace Welnotec.Components
{

	[Writable]
	public class GridColumnInfo
	{
		// Data Properties
		[WritableValue][ClientOption]
		public string Name { get; set; }

		[WritableValue][ClientOption]
		public bool Editable { get; set; }

		[WritableValue][ClientOption]
		public bool Hidden { get; set; }

		[WritableValue][ClientOption]
		public int Width { get; set; }

		[WritableValue][ClientOption]
		public bool Sortable { get; set; }

		[WritableValue][ClientOption]
		public bool AllowGroup { get; set; }

		[WritableValue][ClientOption]
		public string Edittype { get; set; }

		[WritableValue][ClientOption]
		public bool AllowSort { get; set; }

		[WritableValue][ClientOption]
		public string Align { get; set; }

		[WritableValue][ClientOption]
		public bool Title { get; set; }

		[WritableValue][ClientOption]
		public SortOrder SortingOrder { get; set; }

		[WritableValue][ClientOption]
		public string FieldName { get; set; }

		[WritableValue][ClientOption]
		public string SortType { get; set; }

		[WritableValue][ClientOption]
		public bool Key { get; set; }

		[WritableValue][ClientOption]
		public bool Resizable { get; set; }

		[WritableValue][ClientOption]
		public bool AllowFilter { get; set; }

		/// <summary>
		/// TypeNameHandling.None keeps Json.NET from writing a type name for whichever edit-options
		/// class is assigned, so only its properties are serialized.
		/// </summary>
		[WritableValue][ClientOption]
		[JsonProperty(TypeNameHandling = TypeNameHandling.None)]
		public IGridColumnEditOptions Editoptions { get; set; }

		[WritableValue][ClientOption]
		public GridColumnFormatOptions Formatoptions { get; set; }

		[WritableValue][ClientOption]
		public string DataType { get; set; }

		[WritableValue][ClientOption]
		public string ColumnName { get; set; }

		[WritableValue][ClientOption]
		public string CultureName { get; set; }

		[WritableValue][ClientOption]
		public string Classes { get; set; }

		[WritableValue][ClientOption]
		public string Label { get; set; }

		/// <summary>
		/// This property and CustomValidationMessage are WritableValue but not ClientOption, unlike
		/// the other properties of this class.
		/// </summary>
		[WritableValue]
		public bool HasCustomValidationMessage { get; set; }

		[WritableValue]
		public string CustomValidationMessage { get; set; }

		[WritableValue][ClientOption]
		public bool AllowUnsafeJavascript { get; set; }
	}

	/// <summary>
	/// Base edit options: names a custom element and a custom value, serialized as custom_element
	/// and custom_value.
	/// </summary>
	[Writable]
	public class GridColumnEditOptions : IGridColumnEditOptions
	{
		public GridColumnEditOptions()
		{
		}

		public GridColumnEditOptions(string customElement, string customValue)
		{
			this.CustomElement = customElement;
			this.CustomValue = customValue;
		}

		[WritableValue][ClientOption][JsonProperty("custom_element")]
		public string CustomElement { get; set; }

		[WritableValue][ClientOption][JsonProperty("custom_value")]
		public string CustomValue { get; set; }
	}

	[Writable]
	public class GridColumnDateEditOptions : GridColumnEditOptions
	{
		/// <summary>
		/// Element and value names that both formatted constructors pass to the base.
		/// </summary>
		private const string CUSTOM_ELEMENT = "datePickerEle";
		private const string CUSTOM_VALUE = "datePickerValue";

		public GridColumnDateEditOptions()
		{
		}

		/// <summary>
		/// DisplayFormat follows the requested format, while DateFormat is narrowed to either a
		/// date or a short date-time. Example: ShortDate sets ShowOnlyDatePicker and takes the Date
		/// pattern for DateFormat, while ShortDateTime leaves the flag false and takes the
		/// ShortDateTime pattern for both.
		/// </summary>
		public GridColumnDateEditOptions(DateTimeFormat dateTimeFormat, System.Globalization.CultureInfo culture)
			: base(CUSTOM_ELEMENT, CUSTOM_VALUE)
		{
			this.DisplayFormat = CultureHelper.GetDateTimeFormat(dateTimeFormat, culture);
			if (new DateTimeFormat[] { DateTimeFormat.LongDate, DateTimeFormat.ShortDate, DateTimeFormat.Date }.Contains(dateTimeFormat))
			{
				this.ShowOnlyDatePicker = true;
			}

			// Must run after the flag is set, because the flag chooses which pattern DateFormat
			// gets.
			this.DateFormat = CultureHelper.GetDateTimeFormat(this.ShowOnlyDatePicker ? DateTimeFormat.Date : DateTimeFormat.ShortDateTime, culture);
		}

		/// <summary>
		/// Always uses ShortDateTime for DateFormat and leaves ShowOnlyDatePicker false. A null or
		/// empty displayFormat falls back to that DateFormat.
		/// </summary>
		public GridColumnDateEditOptions(string displayFormat, System.Globalization.CultureInfo culture)
			: base(CUSTOM_ELEMENT, CUSTOM_VALUE)
		{
			this.DateFormat = CultureHelper.GetDateTimeFormat(DateTimeFormat.ShortDateTime, culture);
			this.DisplayFormat = string.IsNullOrEmpty(displayFormat) ? this.DateFormat : displayFormat;
		}


		[WritableValue][ClientOption][JsonProperty("displayFormat")]
		public string DisplayFormat { get; set; }

		[WritableValue][ClientOption][JsonProperty("dateFormat")]
		public string DateFormat { get; set; }

		[WritableValue][ClientOption][JsonProperty("showOnlyDatePicker")]
		public bool ShowOnlyDatePicker { get; set; }
	}

	[Writable]
	public class GridColumnBooleanEditOptions : GridColumnEditOptions
	{
		public GridColumnBooleanEditOptions()
		{ }

		/// <summary>
		/// Keeps the caller's element and value names and adds the Nullable flag that is sent with
		/// them.
		/// </summary>
		public GridColumnBooleanEditOptions(string customElement, string customValue, bool nullable)
			: base(customElement, customValue)
		{
			this.Nullable = nullable;
		}

		[WritableValue][ClientOption]
		public bool Nullable { get; set; }
	}

	/// <summary>
	/// Implements IGridColumnEditOptions directly, without the custom element and value, and
	/// carries only a string serialized under the key value.
	/// </summary>
	[Writable]
	public class GridColumnEnumEditOptions : IGridColumnEditOptions
	{
		public GridColumnEnumEditOptions()
		{
		}

		public GridColumnEnumEditOptions(string enumValues)
		{
			this.EnumValues = enumValues;
		}

		[WritableValue][ClientOption][JsonProperty("value")]
		public string EnumValues { get; set; }
	}

	/// <summary>
	/// Link settings BaseLinkUrl and Target, serialized as baseLinkUrl and target.
	/// </summary>
	[Writable]
	public class GridColumnFormatOptions
	{
		public GridColumnFormatOptions()
		{
		}

		public GridColumnFormatOptions(string baseLinkUrl, string target)
		{
			this.BaseLinkUrl = baseLinkUrl;
			this.Target = target;
		}

		[WritableValue][ClientOption][JsonProperty("baseLinkUrl")]
		public string BaseLinkUrl { get; set; }

		[WritableValue][ClientOption][JsonProperty("target")]
		public string Target { get; set; }
	}

	/// <summary>
	/// Adds a Formatter name to the column settings and implements IJqgridFormatter.
	/// </summary>
	[Writable]
	public class GridColumnWithFormatter : GridColumnInfo, IJqgridFormatter
	{
		[WritableValue]
		[ClientOption]
		public string Formatter { get; set; }

		public GridColumnWithFormatter()
		{
		}
	}

	/// <summary>
	/// Numeric column with a formatter, which adds the number format and the currency and
	/// percentage symbols sent with it.
	/// </summary>
	[Writable]
	public class NumericGridColumnWithFormatter : GridColumnWithFormatter
	{
		[WritableValue]
		[ClientOption]
		public NumberFormat NumberFormat { get; set; }

		[WritableValue]
		[ClientOption]
		public string CurrencySymbol { get; set; }

		[WritableValue]
		[ClientOption]
		public string PercentageSymbol { get; set; }

		public NumericGridColumnWithFormatter()
		{
		}
	}
}
