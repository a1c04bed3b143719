/*
 * Turns the rows of an uploaded CSV or Excel file into a typed array of the chosen output type.
 * Run checks the file, lets subclasses adjust read settings and then the mapping, and reads the
 * rows. It creates one instance per row from StartOnRow on, filling properties through
 * ConvertValue. Any conversion failure stops the import and leaves on the "Bad Format" path with a
 * message naming line, column, property and value. GetValidationIssues flags a missing type, an
 * empty mapping and a start row below 1.
 */
using TorveNor.Data.DataTypes;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Flow.CoreSteps.StandardSteps;
using TorveNor.Design.Flow.Mapping;
using TorveNor.Design.Properties;
using TorveNor.Utilities.Data;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Linq;

namespace TorveNor.Design.Flow.CoreSteps.CSV
{
	/// <summary>
	/// Reads the rows of a CSV or Excel file into objects of the output type: each column mapping
	/// names the property that its column (Order, counting from 1) is written to.
	/// </summary>
	[Writable]
	public class ImportCsvStep : BaseFlowAwareStep, ISyncStep, IDataConsumer, IValidationSource
	{
		/// <summary>
		/// Path and data names shared by OutcomeScenarios and Run, so both must use the same
		/// constants.
		/// </summary>
		private const string PATH_DONE = "Done";
		private const string BAD_FORMAT_PATH = "Bad Format";
		internal const string INPUT_FILE_PARAM = "File Data";
		private const string IMPORTED_DATA = "Imported Data";
		private const string ERROR_MESSAGE = "Error Message";

		[WritableValue]
		private CsvFileType inputFileType = CsvFileType.AutoSelect;

		[WritableValue]
		internal bool ignoreFirstLine = false;

		[WritableValue]
		private int startOnRow = 1;

		[WritableValue]
		private CSVSeparator separator;

		/// <summary>
		/// Passed unchanged to ExcelUtility; null leaves the worksheet choice to it.
		/// </summary>
		[WritableValue]
		private int? worksheetIndex;

		[WritableValue]
		internal DecisionsType outputDataType;

		[WritableValue]
		internal int numberOfColumns;

		[WritableValue]
		private ColumnMapping[] mapping;

		[PropertyClassification(new string[] { "Input Data" }, "Input File Type", 0)]
		public CsvFileType InputFileType
		{
			get { return inputFileType; }
			set
			{
				inputFileType = value;
				OnPropertyChanged("InputFileType");
			}
		}

		/// <summary>
		/// The first row read, counting from 1. The ignore-first-line flag, when set, makes this 2.
		/// </summary>
		[PropertyClassification(new string[] { "Input Data" }, "Start On Row", 2)]
		public int StartOnRow
		{
			get { return ignoreFirstLine ? 2 : startOnRow; }
			// Setting a row clears the first-line flag, so an explicit start row wins over it
			// afterwards.
			set
			{
				ignoreFirstLine = false;
				startOnRow = value;
				OnPropertyChanged("StartOnRow");
			}
		}

		[PropertyClassification(new string[] { "Input Data" }, "CSV Delimiter", 3)]
		public CSVSeparator Delimiter
		{
			get { return separator; }
			set
			{
				separator = value;
				OnPropertyChanged("Delimiter");
			}
		}

		[PropertyClassification(new string[] { "Input Data" }, "Worksheet Index", 5)]
		public int? WorksheetIndex
		{
			get { return worksheetIndex; }
			set
			{
				worksheetIndex = value;
				OnPropertyChanged("WorksheetIndex");
			}
		}

		[PropertyClassification(new string[] { "Output Data" }, "Output Data Type", 0)]
		public DecisionsType OutputDataType
		{
			get { return outputDataType; }
			set
			{
				outputDataType = value;
				// The mapping and the "Done" output both depend on the type, so all three are
				// refreshed.
				OnPropertyChanged("OutputDataType");
				OnPropertyChanged("Mapping");
				OnPropertyChanged("OutcomeScenarios");
			}
		}

		[PropertyClassification(new string[] { "Output Data" }, "Number Of Columns", 1)]
		public int NumberOfColumns
		{
			get { return numberOfColumns; }
			set
			{
				numberOfColumns = value;
				OnPropertyChanged("NumberOfColumns");
				OnPropertyChanged("Mapping");
			}
		}

		[PropertyClassification(new string[] { "Output Data" }, "Column Mapping", 2)]
		public ColumnMapping[] Mapping
		{
			get { return mapping; }
			set
			{
				mapping = value;
				OnPropertyChanged("Mapping");
			}
		}

		public DataDescription[] InputData
		{
			get
			{
				return new DataDescription[] { new DataDescription(new QuameVex(typeof(FileData)), INPUT_FILE_PARAM) };
			}
		}

		public override OutcomeScenarioData[] OutcomeScenarios
		{
			get
			{
				List<OutcomeScenarioData> outcomes = new List<OutcomeScenarioData>();
				// "Done" declares "Imported Data" only once a type is chosen. "Bad Format" always
				// carries a string "Error Message".
				outcomes.Add(outputDataType != null
					? new OutcomeScenarioData(PATH_DONE, new DataDescription[] { new DataDescription(outputDataType, IMPORTED_DATA, true) })
					: new OutcomeScenarioData(PATH_DONE));
				outcomes.Add(new OutcomeScenarioData(BAD_FORMAT_PATH, new DataDescription[] { new DataDescription(new QuameVex(typeof(string)), ERROR_MESSAGE) }));
				return outcomes.ToArray();
			}
		}

		/// <summary>
		/// The writable properties of the output type, by name.
		/// </summary>
		internal DataDescription[] GetDataDescriptions()
		{
			// No type gives an empty list. Otherwise only writable properties with a QuameVex type
			// are kept, sorted by name.
			if (outputDataType == null)
				return new DataDescription[0];
			return DataUtilities.GetDataDescriptionsForType(outputDataType, DataDescriptionType.Write)
				.Where(d => d.Type is QuameVex)
				.OrderBy(d => d.Name)
				.ToArray();
		}

		/// <summary>
		/// Subclasses may fill the mapping from the rows read, before they are imported.
		/// </summary>
		internal virtual void SetupMapping(StepStartData data, ExcelUtility.RowData[] rows) { }

		/// <summary>
		/// Subclasses may set how the file is read before it is read.
		/// </summary>
		internal virtual void SetupLoadFileProperties(StepStartData data) { }

		public virtual ResultData Run(StepStartData data)
		{
			FileData input = data.Data.ContainsKey(INPUT_FILE_PARAM) ? data.Data[INPUT_FILE_PARAM] as FileData : null;
			// A missing file, null contents or zero bytes goes to "Bad Format" before any subclass
			// hook or read runs.
			if (input?.Contents == null || input.Contents.Length == 0)
			{
				return new ResultData(BAD_FORMAT_PATH, new Dictionary<string, object> { { ERROR_MESSAGE, "Input file is empty" } });
			}

			// Read settings are set before the file is read, and the mapping after, so a subclass
			// can build it from the rows.
			SetupLoadFileProperties(data);
			ExcelUtility.RowData[] rows = ExcelUtility.GetRowsFromFile(input, inputFileType, false, separator, worksheetIndex);
			SetupMapping(data, rows);

			// Skipped and unnamed columns are dropped. With a null mapping every row still yields
			// a new instance with no properties set.
			ColumnMapping[] columns = (Mapping ?? new ColumnMapping[0]).Where(m => !m.Skip && !string.IsNullOrEmpty(m.Name)).ToArray();
			List<object> objects = new List<object>();
			// StartOnRow counts from 1; StartOnRow 2 starts at index 1 and skips one row. Math.Max
			// keeps a value of 0 or less from giving a negative index.
			for (int i = Math.Max(StartOnRow - 1, 0); i < rows.Length; i++)
			{
				ExcelUtility.RowData row = rows[i];
				object instance = DataUtilities.CreateInstance(outputDataType, false);
				foreach (ColumnMapping column in columns)
				{
					int index = column.Order - 1;
					// Order counts from 1. An Order below 1, past the row's last cell or on a row
					// with no cells yields null, which ConvertValue treats as an empty cell.
					string value = index >= 0 && row.Cells != null && index < row.Cells.Length ? row.Cells[index] : null;
					try
					{
						DataUtilities.SetValue(instance, column.Name, ConvertValue(column, value));
					}
					catch (Exception ex)
					{
						// The line is reported from 1 (index 4 shows "Line: 5"). Rows already
						// built are discarded.
						string message = string.Format("Line: {0}. Column: {1}. Property: {2}. Value: {3}. {4}", i + 1, column.Order, column.Name, value, ex.Message);
						return new ResultData(BAD_FORMAT_PATH, new Dictionary<string, object> { { ERROR_MESSAGE, message } });
					}
				}
				objects.Add(instance);
			}

			// A typed array of the native type is built so the output matches the declared list
			// type; an empty file region gives a zero-length array.
			Array result = Array.CreateInstance(DataUtilities.GetNativeType(outputDataType), objects.Count);
			for (int i = 0; i < objects.Count; i++)
			{
				result.SetValue(objects[i], i);
			}
			return new ResultData(PATH_DONE, new Dictionary<string, object> { { IMPORTED_DATA, result } });
		}

		/// <summary>
		/// An empty cell takes the column's default value, or null when the column says so or has
		/// no default. Dates follow the column's format when one is set.
		/// </summary>
		private static object ConvertValue(ColumnMapping column, string value)
		{
			// A default value is converted like a cell value, so it must suit the property type.
			if (string.IsNullOrEmpty(value))
			{
				if (column.SetValueNull || column.DefaultValue == null)
					return null;
				value = column.DefaultValue;
			}

			Type type = column.PropertyType ?? typeof(string);
			// Nullable types are converted as their underlying type, e.g. int? as int.
			Type underlying = Nullable.GetUnderlyingType(type) ?? type;
			if (underlying == typeof(string))
				return value;
			if (underlying == typeof(DateTime))
			{
				// The "Custom" choice uses the custom format string. Without an override,
				// DateTime.Parse reads the value with the invariant culture.
				string format = column.OverrideDefaultDateTimeFormat
					? (column.DateTimeFormat == "Custom" ? column.CustomDateTimeFormatString : column.DateTimeFormat)
					: null;
				return string.IsNullOrEmpty(format)
					? DateTime.Parse(value, CultureInfo.InvariantCulture)
					: DateTime.ParseExact(value, format, CultureInfo.InvariantCulture);
			}
			if (underlying.IsEnum)
				return Enum.Parse(underlying, value, true);
			// Other types use their TypeDescriptor converter with the invariant culture; a failure
			// throws and Run turns it into "Bad Format".
			return TypeDescriptor.GetConverter(underlying).ConvertFromInvariantString(value);
		}

		/// <summary>
		/// All issues are fatal, and each names the property the editor should highlight.
		/// </summary>
		public virtual ValidationIssue[] GetValidationIssues()
		{
			List<ValidationIssue> issues = new List<ValidationIssue>();
			if (outputDataType == null)
			{
				issues.Add(new ValidationIssue(this, "Output data type must be selected", null, BreakLevel.Fatal, "OutputDataType"));
			}
			if (Mapping == null || Mapping.Length == 0)
			{
				issues.Add(new ValidationIssue(this, "Column mapping must be setup", null, BreakLevel.Fatal, "Mapping"));
			}
			if (StartOnRow < 1)
			{
				issues.Add(new ValidationIssue(this, "Row to start must be greater than 0", null, BreakLevel.Fatal, "StartOnRow"));
			}
			return issues.ToArray();
		}
	}
}
