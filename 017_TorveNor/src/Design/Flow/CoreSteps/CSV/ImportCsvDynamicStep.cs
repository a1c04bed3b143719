/*
 * Imports rows from an uploaded Excel or CSV file into a typed array of the configured output data
 * type, using column-to-property mappings that arrive as step input at run time. Designer
 * properties hold the read options and three error-handling modes; changing the output type raises
 * Mapping and OutcomeScenarios notifications, and changing a mode raises OutcomeScenarios, so the
 * declared outcomes follow the settings. Run reads the rows through ExcelUtility and calls two
 * overridable hooks. It then checks each row's cell count against GetExpectedFieldCount, converts
 * the mapped cells onto a new instance and returns one outcome path. The OutputDataType setter
 * clears the cached typeProperties and returnType values, and Read and Save persist startOnRow.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Linq;
using System.Reflection;
using TorveNor.Data.DataTypes;
using TorveNor.Design.ConfigurationStorage;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Flow.Mapping;
using TorveNor.Design.Properties;
using TorveNor.Utilities;
using TorveNor.Utilities.Data;
using TorveNor.Design.Flow.CoreSteps.StandardSteps;
using TorveNor.Design.Flow;

namespace TorveNor.Design.Flow.CoreSteps.CSV
{
	[TorveNor.Design.Flow.StepImplementations.ShapeImageAndColorProvider(null, "flow step images|type_xls.svg")]
	[AutoRegisterStep("Import Excel or CSV (Runtime Mappings)", "File Data", typeof(FileData), false, new string[] { "Data", "Excel & CSV" })]
	[ValidationRules]
	[Writable]
	public class ImportCsvDynamicStep : BaseFlowAwareStep, ISyncStep, IStep, IDataProducer, IFlowEntity, IDataConsumer, IValidationSource, IWritable
	{
		// Outcome path names returned by Run; each must equal a name declared in OutcomeScenarios,
		// or the flow has no matching outcome to follow.
		private const string BAD_FORMAT_PATH = "Bad Format";
		private const string PATH_EXTRA_COLUMNS = "Extra Columns Error";
		private const string PATH_LESS_COLUMNS = "Less Columns Error";
		private const string PATH_CONVERT_ERROR = "Value Conversion Error";
		private const string PATH_DONE = "Done";
		private const string PATH_DONE_WITH_ERRORS = "Done With Errors";
		// Key under which Run looks up the FileData input; InputData declares the same name.
		internal const string INPUT_FILE_PARAM = "File Data";
		// Output keys placed in the result dictionary; the error paths reuse the same names that
		// OutcomeScenarios declares for their data.
		private const string ERROR_MESSAGE = "Error Message";
		private const string IMPORTED_DATA = "Imported Data";
		private const string ERRORS_LIST = "Errors";
		private const string LINE_NUMBER_PARAM = "Line Number";
		private const string ACTUAL_COLUMNS_NUMBER = "Actual Columns Number";
		private const string CONVERT_TO_TYPE_PARAM = "Target Type";
		private const string CONVERT_FROM_VALUE_PARAM = "Source Value";
		private const string COLUMN_NUMBER_PARAM = "Column Number";
		private const string INPUT_LINE_PARAM = "Input Line";

		private readonly Log log = new Log("FlowStep");

		// Selects which reader ExcelUtility.GetRowsFromFile uses; the CSV-only properties below
		// are hidden unless it is Csv.
		[WritableValue]
		private CsvFileType inputFileType;

		// When true, StartOnRow reports 2 whatever startOnRow holds, so the first line is skipped.
		[WritableValue]
		internal bool ignoreFirstLine = false;

		[WritableValue]
		private bool ignoreQuotes = false;

		[WritableValue]
		private CSVSeparator separator;

		[WritableValue]
		private EncodingType encoding;

		// Passed straight to the row reader; shown only for non-CSV input, and null leaves the
		// choice of sheet to ExcelUtility.
		[WritableValue]
		private int? worksheetIndex;

		[WritableValue]
		internal DecisionsType outputDataType;

		// Message from a rejected OutputDataType assignment, surfaced as a warning by
		// GetValidationIssues until the next assignment resets it.
		private string errorMessageOnTypeSelect = null;

		// The three modes decide whether a bad row ends Run on its own outcome, throws, or is
		// logged to the Errors list while the import continues.
		[WritableValue]
		private ErrorHandling extraColumnsError = ErrorHandling.AddOutcome;
		[WritableValue]
		private ErrorHandling lessColumnsError = ErrorHandling.AddOutcome;
		[WritableValue]
		private ErrorHandling convertError = ErrorHandling.AddOutcome;
		[WritableValue]
		private bool importRawLines = false;
		[WritableValue]
		private string rawLineProperty = null;

		// Caches filled on demand by TypeProperties and ReturnType; both are cleared when
		// OutputDataType changes to a different type.
		private string[] typeProperties = null;
		private System.Type returnType = null;

		[PropertyClassification(new string[] { "Input Data" }, "Input File Type", 0)]
		public CsvFileType InputFileType
		{
			get
			{
				return inputFileType;
			}
			set
			{
				inputFileType = value;
				OnPropertyChanged("InputFileType");
			}
		}

		[PropertyClassification(new string[] { "Input Data" }, "Start On Row", 2)]
		public int StartOnRow
		{
			// With ignoreFirstLine set the getter reports 2, so Run starts at index 1 and the
			// first line is skipped.
			get
			{
				if (ignoreFirstLine)
				{
					return 2;
				}
				return startOnRow;
			}
			set
			{
				// Setting an explicit row drops the legacy flag, so the stored startOnRow is what
				// the getter returns afterwards.
				if (ignoreFirstLine)
				{
					ignoreFirstLine = false;
				}
				startOnRow = value;
				OnPropertyChanged("StartOnRow");
			}
		}

		[PropertyClassification(new string[] { "Input Data" }, "CSV Delimiter", 3)]
		[PropertyHiddenByValue("InputFileType", CsvFileType.Csv, false)]
		public CSVSeparator Delimiter
		{
			get
			{
				return separator;
			}
			set
			{
				separator = value;
				OnPropertyChanged("Delimiter");
			}
		}

		[PropertyClassification(new string[] { "Input Data" }, "Ignore Quotes (Do not treat as escaped)", 3)]
		[PropertyHiddenByValue("InputFileType", CsvFileType.Csv, false)]
		public bool IgnoreQuotes
		{
			get 
			{
				return ignoreQuotes;
			}
			set 
			{
				ignoreQuotes = value;
				OnPropertyChanged("IgnoreQuotes");
			}
		}

		[PropertyClassification(new string[] { "Input Data" }, "Input File Encoding", 4)]
		[PropertyHiddenByValue("InputFileType", CsvFileType.Csv, false)]
		public EncodingType InputEncoding
		{
			get 
			{ 
				return encoding; 
			}
			set
			{
				encoding = value;
				OnPropertyChanged("Input Encoding");
			}
		} 

		[PropertyClassification(new string[] { "Input Data" }, "Worksheet Index", 5)]
		[PropertyHiddenByValue("InputFileType", CsvFileType.Csv, true)]
		public int? WorksheetIndex
		{
			get
			{
				return worksheetIndex;
			}
			set
			{
				worksheetIndex = value;
				OnPropertyChanged("WorksheetIndex");
			}
		}

		[PropertyClassification(new string[] { "Output Data" }, "Output Data Type", 1)]
		[RequiredProperty("Select Data Type")]
		public DecisionsType OutputDataType
		{
			get
			{
				return outputDataType;
			}
			set
			{
				// The previous type-selection error is cleared on every assignment and only set
				// again if the new type fails.
				errorMessageOnTypeSelect = null;
				// Work is done only for a different type; assigning an equal type just raises the
				// OutputDataType notification at the end.
				if (outputDataType == null || !outputDataType.Equals(value))
				{
					typeProperties = null;
					// The raw-line target property belonged to the old type's string properties,
					// so it is cleared together with that list.
					RawLineProperty = null;
					bool foundProblem = false;
					try
					{
						if (value != null)
						{
							// Used only as a probe: if the native type cannot be resolved, the
							// exception message is kept and the old type stays in place.
							DataUtilities.GetNativeType(value);
						}
					}
					catch (System.Exception ex)
					{
						foundProblem = true;
						errorMessageOnTypeSelect = ex.Message;
					}
					if (!foundProblem)
					{
						outputDataType = value;
						// Clears the cached native type so ReturnType resolves it again for the
						// new output type.
						returnType = null;
						OnPropertyChanged("Mapping");
						OnPropertyChanged("OutcomeScenarios");
					}
				}
				OnPropertyChanged("OutputDataType");
			}
		}

        public enum ErrorHandling
        {
            [System.ComponentModel.Description("Add Outcome")]
            AddOutcome,
            [System.ComponentModel.Description("Throw Exception")]
            ThrowException,
            [System.ComponentModel.Description("Ignore and Continue (add output message)")]
            Ignore
        }

		[PropertyClassification(new string[] { "Error Handling" }, "Extra Columns in Input", 0)]
		public ErrorHandling ExtraColumnsError
		{
			get
			{
				return extraColumnsError;
			}
			set
			{
				// Unchanged values return early; otherwise OutcomeScenarios is notified because
				// AddOutcome and Ignore change which outcomes exist.
				if (extraColumnsError == value)
					return;
				extraColumnsError = value;
				OnPropertyChanged("ExtraColumnsError");
				OnPropertyChanged("OutcomeScenarios");
			}
		}
		[PropertyClassification(new string[] { "Error Handling" }, "Less Columns in Input", 1)]
		public ErrorHandling LessColumnsError
		{
			get
			{
				return lessColumnsError;
			}
			set
			{
				if (lessColumnsError == value)
					return;
				lessColumnsError = value;
				OnPropertyChanged("LessColumnsError");
				OnPropertyChanged("OutcomeScenarios");
			}
		}
		[PropertyClassification(new string[] { "Error Handling" }, "Value Conversion Error", 2)]
		public ErrorHandling ConvertError
		{
			get
			{
				return convertError;
			}
			set
			{
				if (convertError == value)
					return;
				convertError = value;
				OnPropertyChanged("ConvertError");
				OnPropertyChanged("OutcomeScenarios");
			}
		}

		[PropertyClassification(1, "Import Raw Lines", new string[] { "Import Raw Lines" })]
		public bool ImportRawLines
		{
			get
			{
				return importRawLines;
			}
			set
			{
				importRawLines = value;
				OnPropertyChanged("ImportRawLines");
			}
		}
		// The dropdown is filled from TypeProperties, so only string properties of the output type
		// can receive the raw line.
		[SelectStringEditor("TypeProperties", SelectStringEditorType.DropdownList, true)]
		[PropertyClassification(1, "Into Property", new string[] { "Import Raw Lines" })]
		[PropertyHiddenByValue("ImportRawLines", false, true)]
		public string RawLineProperty
		{
			get
			{
				return rawLineProperty;
			}
			set
			{
				rawLineProperty = value;
				OnPropertyChanged("RawLineProperty");
			}
		}
		// Names of the output type's writable properties whose type is string; the result is
		// cached until OutputDataType changes.
		[PropertyHidden(true)]
		public string[] TypeProperties
		{
			get
			{
				if (typeProperties != null)
					return typeProperties;
				if(OutputDataType == null)
					return new string[0];
				else
					typeProperties = DataUtilities.GetDataDescriptionsForType(OutputDataType, DataDescriptionType.Write).Where(dd => dd.Type is QuameVex && ((QuameVex)dd.Type).FullName == typeof(string).FullName).Select(dd => dd.Name).ToArray();
				return typeProperties;
			}
		}

		// Writable properties of the output type whose native type TypeIsSupported accepts, sorted
		// by name; an unset type gives an empty array.
		internal DataDescription[] GetDataDescriptions()
		{
			if (outputDataType == null)
				return new DataDescription[0];
			List<DataDescription> dataDescriptions = new List<DataDescription>();
			foreach (DataDescription dataDescription in DataUtilities.GetDataDescriptionsForType(this.outputDataType, DataDescriptionType.Write))
			{
				QuameVex dnt = dataDescription.Type as QuameVex;
				if (dnt != null && ImportCsvDynamicStep.TypeIsSupported(dnt.ToNativeType()))
				{
					dataDescriptions.Add(dataDescription);
				}
			}
			return dataDescriptions.OrderBy((d) => { return d.Name; }).ToArray();
		}

		// Accepts primitives, string, DateTime, decimal and enums, and unwraps Nullable first:
		// int? leads to int, which is accepted, while int[] and Guid are rejected.
		private static bool TypeIsSupported(System.Type propertyType)
		{
			if (propertyType == null)
                return false;

			if (propertyType.IsGenericType && propertyType.GetGenericTypeDefinition() == typeof(Nullable<>))
            {
                return TypeIsSupported(propertyType.GetGenericArguments()[0]);
            }
            else if (propertyType.IsArray || (!propertyType.IsPrimitive && propertyType != typeof(string) && propertyType != typeof(DateTime) && propertyType != typeof(decimal) && !propertyType.IsEnum))
            {
                return false;
            }
            else
            {
                return true;
            }
		}

		// Builds the outcome list from the current settings. With all three modes on AddOutcome
		// and a type set, this gives three error paths plus Done; Done With Errors appears only if
		// some mode is Ignore.
		public override OutcomeScenarioData[] OutcomeScenarios
		{
			get 
			{
				List<OutcomeScenarioData> returnScenarios = new List<OutcomeScenarioData>();
				if (extraColumnsError == ErrorHandling.AddOutcome)
				{
					returnScenarios.AddRange(new OutcomeScenarioData[] 
					{
						new OutcomeScenarioData(
							PATH_EXTRA_COLUMNS, 
							new DataDescription(new QuameVex(typeof(int)), LINE_NUMBER_PARAM, false),
							new DataDescription(new QuameVex(typeof(int)), ACTUAL_COLUMNS_NUMBER, false),
							new DataDescription(new QuameVex(typeof(string)), INPUT_LINE_PARAM, false))
					});
				}
				if (lessColumnsError == ErrorHandling.AddOutcome)
				{
					returnScenarios.AddRange(new OutcomeScenarioData[] 
					{
						new OutcomeScenarioData(
							PATH_LESS_COLUMNS, 
							new DataDescription(new QuameVex(typeof(int)), LINE_NUMBER_PARAM, false),
							new DataDescription(new QuameVex(typeof(int)), ACTUAL_COLUMNS_NUMBER, false),
							new DataDescription(new QuameVex(typeof(string)), INPUT_LINE_PARAM, false))
					});
				}
				if (convertError == ErrorHandling.AddOutcome)
				{
					returnScenarios.AddRange(new OutcomeScenarioData[] 
					{
						new OutcomeScenarioData(
							PATH_CONVERT_ERROR, 
							new DataDescription(new QuameVex(typeof(int)), LINE_NUMBER_PARAM, false),
							new DataDescription(new QuameVex(typeof(string)), CONVERT_TO_TYPE_PARAM, false),
							new DataDescription(new QuameVex(typeof(string)), CONVERT_FROM_VALUE_PARAM, false),
							new DataDescription(new QuameVex(typeof(string)), ERROR_MESSAGE, false),
							new DataDescription(new QuameVex(typeof(int)), COLUMN_NUMBER_PARAM, false),
							new DataDescription(new QuameVex(typeof(string)), INPUT_LINE_PARAM, false))
					});
				}
				// The success outcomes carry data of the output type, so none are offered until a
				// type is chosen.
				if (outputDataType != null)
				{
					returnScenarios.AddRange(new OutcomeScenarioData[] 
					{
						new OutcomeScenarioData(
							PATH_DONE, 
							new DataDescription(
								outputDataType,
								IMPORTED_DATA, true)),
					});
					if (extraColumnsError == ErrorHandling.Ignore || lessColumnsError == ErrorHandling.Ignore || convertError == ErrorHandling.Ignore)
					{
						returnScenarios.AddRange(new OutcomeScenarioData[] 
						{
							new OutcomeScenarioData(
								PATH_DONE_WITH_ERRORS, 
								new DataDescription(
									outputDataType,
									IMPORTED_DATA, true),
								new DataDescription(new QuameVex(typeof(string)), ERRORS_LIST, true, true)),
						});
					}
				}
				return returnScenarios.ToArray();
			}
		}

		// Lazily resolves and caches the native type used as the element type of the result array.
		private Type ReturnType
		{
			get
			{
				if (returnType == null)
					returnType = DataUtilities.GetNativeType(this.outputDataType);
				return returnType;
			}
		}

		// Configured first row, one-based; the default 1 means no rows are skipped.
		internal int startOnRow = 1;

		// Empty hook called after the rows are read and before the mapping is taken from the step
		// data.
		internal virtual void SetupMapping(StepStartData data, ExcelUtility.RowData[] rows) { }

		// Rebuilds a line from the parsed cells joined with the configured separator, so quoting
		// and spacing may differ from the file's original text.
		private string ConvertRowToString(ExcelUtility.RowData row)
		{
			return string.Join<string>(ExcelUtility.SeparatorToString(separator), row.Cells);
		}

		// Empty hook called before the file is read.
		internal virtual void SetupLoadFileProperties(StepStartData data)
		{
		}


		public ResultData Run(StepStartData data)
		{
			log.Debug("Step start");

			Dictionary<string, object> returnData = new Dictionary<string, object>();
			List<string> errorsList = new List<string>();
			FileData input = data.Data[INPUT_FILE_PARAM] as FileData;
			// A missing input throws, while a present but empty file returns the Bad Format path
			// with a message.
			if (input == null)
			{
				throw new LoggedException(string.Format("'{0}' is null", INPUT_FILE_PARAM));
			}
			if (input.Contents == null || input.Contents.Length == 0)
			{
				const string errMessage = "Input file is empty";

				log.Warn(errMessage);

				returnData.Add(ERROR_MESSAGE, errMessage);

				return new ResultData(BAD_FORMAT_PATH, returnData);
			}
			SetupLoadFileProperties(data);
			// Rows come from the reader chosen by inputFileType; the delimiter and worksheet index
			// are passed whatever the file type.
			ExcelUtility.RowData[] rows = ExcelUtility.GetRowsFromFile(input, inputFileType, false, separator, worksheetIndex);

			SetupMapping(data, rows);

			// The mapping is read after the hooks run and must arrive as a DynamicCSVMapping
			// array, otherwise Run throws.
			var mapping = data["Mapping"] as DynamicCSVMapping[];
			if (mapping == null)
				throw new LoggedException("Mapping is null");
			// Computed once per run; every row is compared with this count before any cell is
			// converted.
			int expectedFieldCount = GetExpectedFieldCount();

			// StartOnRow is one-based: for 3, startIndex is 2 and the first processed row reports
			// lineNumber 3.
			int startIndex = this.StartOnRow - 1;
			List<object> objects = new List<object>();
			for (int i = startIndex; i < rows.Length; i++ )
			{
				ExcelUtility.RowData row = rows[i];
				int lineNumber = i + 1;
				// Rows with too many or too few cells never produce an object; under Ignore they
				// are only recorded in errorsList.
				if (row.Cells.Length > expectedFieldCount)
				{
					if (extraColumnsError == ErrorHandling.AddOutcome)
					{
						// With AddOutcome the first bad row ends Run, and any objects built so far
						// are discarded.
						returnData.Add(LINE_NUMBER_PARAM, lineNumber);
						returnData.Add(ACTUAL_COLUMNS_NUMBER, row.Cells.Length);
						returnData.Add(INPUT_LINE_PARAM, ConvertRowToString(row));
						return new ResultData(PATH_EXTRA_COLUMNS, returnData);
					}
					else if(extraColumnsError == ErrorHandling.ThrowException)
					{
						throw new LoggedException(string.Format("Line: {0}. Invalid number of columns. Expected: {1}. Actual: {2}", lineNumber, expectedFieldCount, row.Cells.Length));
					}
					else if(extraColumnsError == ErrorHandling.Ignore)
					{
						string errString = string.Format("[Extra Columns] Line: {0}. Invalid number of columns. Expected: {1}. Actual: {2}", lineNumber, expectedFieldCount, row.Cells.Length);
						errorsList.Add(errString);
					}
					else { throw new LoggedException("Unknown ErrorHandling option"); }
				}
				else if (row.Cells.Length < expectedFieldCount)
				{
					if (lessColumnsError == ErrorHandling.AddOutcome)
					{
						returnData.Add(LINE_NUMBER_PARAM, lineNumber);
						returnData.Add(ACTUAL_COLUMNS_NUMBER, row.Cells.Length);
						returnData.Add(INPUT_LINE_PARAM, ConvertRowToString(row));
						return new ResultData(PATH_LESS_COLUMNS, returnData);
					}
					else if (lessColumnsError == ErrorHandling.ThrowException)
					{
						throw new LoggedException(string.Format("Line: {0}. Invalid number of columns. Expected: {1}. Actual: {2}", lineNumber, expectedFieldCount, row.Cells.Length));
					}
					else if (lessColumnsError == ErrorHandling.Ignore)
					{
						string errString = string.Format("[Less Columns] Line: {0}. Invalid number of columns. Expected: {1}. Actual: {2}", lineNumber, expectedFieldCount, row.Cells.Length);
						errorsList.Add(errString);
					}
					else { throw new LoggedException("Unknown ErrorHandling option"); }

				}
				else
				{
					object instance = DataUtilities.CreateInstance(outputDataType, false);
					foreach (DynamicCSVMapping fieldMapping in mapping)
					{
						// Column number reported in conversion logs and outcome data.
						int fieldColumnNumber = fieldMapping.ColumnNumber - 1 + 1;
						string value = string.Empty;
						// ColumnNumber is used directly as the cell index; an index past the row's
						// end leaves the value empty, so the default logic below applies.
						if (fieldMapping.ColumnNumber < row.Cells.Length)
							value = row.Cells[fieldMapping.ColumnNumber];
						bool useFieldDefault = false;
						// An empty cell takes the mapping's DefaultValue; only a null default
						// makes the property receive null instead of a converted value.
						if (string.IsNullOrEmpty(value))
						{
							value = fieldMapping.DefaultValue;
							if (fieldMapping.DefaultValue == null)
								useFieldDefault = true;
						}
						try
						{
							object convertedValue;
							// Boolean maps to bool and Number to decimal; String and Date keep
							// string here, and Date is parsed separately below.
							Type convertTo = typeof(string);
							if(fieldMapping.FieldType == ImportCSVType.Boolean)
								convertTo = typeof(bool);
							else if(fieldMapping.FieldType == ImportCSVType.Number)
								convertTo = typeof(decimal);
							if (useFieldDefault)
								convertedValue = null;
							else if (fieldMapping.FieldType == ImportCSVType.Date)
							{
								// With a mask the date must match it exactly; without one,
								// invariant-culture parsing is used.
								if (!string.IsNullOrWhiteSpace(fieldMapping.DateParseMask))
									convertedValue = DateTime.ParseExact(value, fieldMapping.DateParseMask, System.Globalization.CultureInfo.InvariantCulture);
								else
									convertedValue = DateTime.Parse(value, System.Globalization.CultureInfo.InvariantCulture);
							}
							else
							{
								// Converts with invariant culture, so for example "1.5" becomes
								// 1.5m whatever the machine's locale.
								var typeConverter = System.ComponentModel.TypeDescriptor.GetConverter(convertTo);
								if (typeConverter != null)
									convertedValue = typeConverter.ConvertFromInvariantString(value);
								else
									convertedValue = value;
							}
							try
							{
								DataUtilities.SetValue(instance, fieldMapping.FieldName, convertedValue);

							}
							catch
							{
								// If setting fails for an empty non-string value, the property
								// gets the default of convertTo instead (false, 0m, or null for
								// Date); any other failure goes on to the outer handler.
								if (string.IsNullOrEmpty(value) && fieldMapping.FieldType != ImportCSVType.String)
								{
									DataUtilities.SetValue(instance, fieldMapping.FieldName, convertTo.IsValueType ? Activator.CreateInstance(convertTo) : null);
								}
								else
									throw;
							}
						}
						catch (Exception ex)
						{
							// Values placed in the outcome are HTML-encoded; the log message keeps
							// them raw.
							if (convertError == ErrorHandling.AddOutcome)
							{
								string logmessage = string.Format("Line: {0}. Error setting value for property. Column: {1}. Property: {2}. Value: {3}", lineNumber, fieldColumnNumber, fieldMapping.FieldName, value);
								log.Warn(ex, logmessage);
								returnData.Add(LINE_NUMBER_PARAM, lineNumber);
								returnData.Add(CONVERT_TO_TYPE_PARAM, System.Web.HttpUtility.HtmlEncode(fieldMapping.FieldName));
								returnData.Add(CONVERT_FROM_VALUE_PARAM, value == null ? "null" : System.Web.HttpUtility.HtmlEncode(value));
								returnData.Add(ERROR_MESSAGE, System.Web.HttpUtility.HtmlEncode(ex.Message));
								returnData.Add(COLUMN_NUMBER_PARAM, fieldColumnNumber);
								returnData.Add(INPUT_LINE_PARAM, System.Web.HttpUtility.HtmlEncode(ConvertRowToString(row)));
								return new ResultData(PATH_CONVERT_ERROR, returnData);
							}
							else if (convertError == ErrorHandling.ThrowException)
							{
								throw new LoggedException(string.Format("Line: {0}. Error setting value for property. Column: {1}. Property: {2}. Value: {3}", lineNumber, fieldColumnNumber, fieldMapping.FieldName, value ?? "null"));
							}
							else if (convertError == ErrorHandling.Ignore)
							{
								string errString = string.Format("[Conversion] Line: {0}. Error setting value for property. Column: {1}. Property: {2}. Value: {3}", lineNumber, fieldColumnNumber, fieldMapping.FieldName, value ?? (string)null);
								errorsList.Add(errString);
								// Skips only this field: the instance is still added with the
								// remaining mapped properties set.
								continue;
							}
							else { throw new LoggedException("Unknown ErrorHandling option"); }
						}
					}
					{
						// The raw line is written after all mapped fields, so it overwrites any
						// mapped value on the same property.
						if (importRawLines && !string.IsNullOrEmpty(RawLineProperty))
							DataUtilities.SetValue(instance, RawLineProperty, ConvertRowToString(row));
						objects.Add(instance);
					}
				}
			}
			DecisionsDefinedType dt = outputDataType as DecisionsDefinedType;
			// Objects of a dynamic defined type are passed through SelveNo.ConvertType before the
			// typed array is built.
			if (dt != null && SelveNo.IsDynamicType(dt))
			{
				List<object> convertedObjects = new List<object>();
				foreach (object o in objects)
				{
					convertedObjects.Add(SelveNo.ConvertType(o, dt));
				}
				objects = convertedObjects;
			}
			// Copies into an array whose element type is ReturnType, so the output is typed rather
			// than object[].
			Array array = Array.CreateInstance(ReturnType, objects.Count);
			Array.Copy(objects.ToArray(), array, objects.Count);
			returnData.Add(IMPORTED_DATA, array);
			log.Debug("Step end");

			// Any recorded Ignore message sends the result down Done With Errors; the imported
			// array is returned on both paths.
			if (errorsList.Any())
			{
				returnData.Add(ERRORS_LIST, errorsList.ToArray());
				return new ResultData(PATH_DONE_WITH_ERRORS, returnData);
			}
			return new ResultData(PATH_DONE, returnData);
		}

		// Counts the columns a row must have: the data entries of a dynamic object, 1 for a simple
		// type, or otherwise the number of writable properties.
		private int GetExpectedFieldCount()
		{
			try
			{
				object instance = DataUtilities.CreateInstance(outputDataType, false);
				DynamicObject dynamicObject = instance as DynamicObject;
				if (dynamicObject != null)
				{
					return dynamicObject.Data.Count();
				}
				{
					object realObj = DataUtilities.ConvertToRealType(instance);
					if (realObj.GetType().IsSimpleType())
						return 1;
					else
						return DataDescriptionFactory.CreateFactoryForObject(realObj, false).GetDescriptions(DataDescriptionType.Write).Count();
				}
			}
			catch (Exception ex)
			{
				// Any failure, including an unset output type, is rethrown as a LoggedException
				// and stops Run.
				throw new LoggedException("Error Determining Expected Output Type: " + ex.Message);
			}
		}

		public virtual ValidationIssue[] GetValidationIssues()
		{
			List<ValidationIssue> issues = new List<ValidationIssue>();
			if (errorMessageOnTypeSelect != null)
			{
				// A rejected type selection is only a warning, because the setter kept the
				// previous type.
				issues.Add(new ValidationIssue(this, errorMessageOnTypeSelect, string.Empty, BreakLevel.Warning, "OutputDataType"));
			}
			if (StartOnRow < 1)
			{
				issues.Add(new ValidationIssue(this, "Row to start must be greater than 0", null, BreakLevel.Fatal, "StartOnRow"));
			}
			if (outputDataType != null)
			{
				try
				{
					// Attempting an instance here reports at design time the failure that would
					// otherwise come from GetExpectedFieldCount or Run.
					DataUtilities.CreateInstance(outputDataType, false);
				}
				catch (System.Exception ex)
				{
					issues.Add(new ValidationIssue(this, ex.Message, ex.ToString(), BreakLevel.Fatal, "OutputDataType"));
				}
			}
			return issues.ToArray();
		}

		public virtual DataDescription[] InputData
		{
			get
			{
				// Declares the two inputs Run reads: the file under INPUT_FILE_PARAM and the
				// mapping under "Mapping".
				return new DataDescription[] { new DataDescription(new QuameVex(typeof(FileData)), INPUT_FILE_PARAM, false), new DataDescription(new QuameVex(typeof(DynamicCSVMapping)), "Mapping", true)};
			}
		}

		public void Read(ReadStream stream)
		{
			// A stream without the value leaves startOnRow at its default of 1.
			if (stream.ContainsValue("startOnRow"))
			{
				startOnRow = stream.GetValue<int>("startOnRow");
			}
		}

		public void Save(WriteStream stream)
		{
			stream.Add("startOnRow", startOnRow);
		}
	}

}
