/*
 * Imports a fixed-width text file into an array of a chosen output type, reading the field layout
 * from the "Mapping" input at run time instead of from stored step settings. The designer
 * properties pick the output type, the first row to read, the encoding, and how each error kind is
 * handled. OutcomeScenarios turns those settings into the list of exit paths. Run decodes the
 * bytes into lines, builds one object per line by cutting, converting and setting each mapped
 * slice, then copies the objects into an array typed by ReturnType. The cached typeProperties and
 * returnType are reset whenever OutputDataType changes.
 */
using TorveNor;
using TorveNor.Design.Flow;
using TorveNor.Design.Flow.CoreSteps.CSV;
using TorveNor.Design.Flow.CoreSteps.Data;
using TorveNor.Design.Flow.CoreSteps.StandardSteps;
using TorveNor.Design.Flow.Mapping;
using TorveNor.Design.Flow.StepImplementations;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Properties;
using TorveNor.Utilities.Data;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.ServiceModel;
using System.IO;
using System.Globalization;
using System.ComponentModel;
using TorveNor.Data.DataTypes;

namespace TorveNor.Design.Flow.CoreSteps.CSV
{
	[AutoRegisterStep("Import Fixed Position (Runtime Mappings)", "File Data", typeof(FileData), false, "Data", "Excel & CSV")]
    [ShapeImageAndColorProvider(null, "flow step images|type_xls.svg")]
    [ValidationRules]
    [Writable]
	public class ImportFixedDynamicStep : BaseFlowAwareStep, ISyncStep, IDataConsumer
    {
        /// <summary>
        /// Outcome path names shared by OutcomeScenarios and Run, so a path Run returns is matched
        /// to its declared scenario by this exact text.
        /// </summary>
        const string BAD_FORMAT_PATH = "Bad Format";
        const string PATH_EXTRA_COLUMNS = "Extra Columns Error";
        const string PATH_LESS_COLUMNS = "Less Columns Error";
        const string PATH_CONVERT_ERROR = "Value Conversion Error";
        const string PATH_DONE = "Done";
        const string PATH_DONE_WITH_ERRORS = "Done With Errors";

        internal const string INPUT_FILE_PARAM = "File Data";
        private const string ERROR_MESSAGE = "Error Message";
		const string IMPORTED_DATA = "Imported Data";
		const string ERRORS_LIST = "Errors";

        /// <summary>
        /// Keys for the values Run adds to the result data on error paths; OutcomeScenarios
        /// declares the same names, so the two must stay in step.
        /// </summary>
        private const string LINE_NUMBER_PARAM = "Line Number";
	    private const string ACTUAL_COLUMNS_NUMBER = "Actual Columns Number";
	    private const string CONVERT_TO_TYPE_PARAM = "Target Type";
	    private const string CONVERT_FROM_VALUE_PARAM = "Source Value";
	    private const string INPUT_LINE_PARAM = "Input Line";

	    private readonly Log log = new Log("FlowStep");

        /// <summary>
        /// When set, StartOnRow reports 2 whatever startOnRow holds; any assignment to StartOnRow
        /// clears it.
        /// </summary>
        [WritableValue]
        internal bool ignoreFirstLine;

        /// <summary>
        /// One-based row number, default 1; it is persisted through Read and Save instead of a
        /// WritableValue attribute.
        /// </summary>
        internal int startOnRow = 1;

        [PropertyClassification(new string[] { "Input Data" }, "Start On Row", 2)]
        public int StartOnRow
        {
            get
            {
                if (ignoreFirstLine)
                    return 2;
                else
                    return startOnRow;
            }
            set
            {
                // The flag is cleared first, or the getter would keep returning 2 and hide the
                // value just assigned.
                if (ignoreFirstLine)
                    ignoreFirstLine = false;
                startOnRow = value;
                OnPropertyChanged("StartOnRow");
            }
        }

        [WritableValue]
        bool ignoreQuotes;

        /// <summary>
        /// Run decodes the file as ASCII only when this is ASCII, and as UTF-8 for every other
        /// value.
        /// </summary>
        [WritableValue]
        EncodingType encoding;
        [PropertyClassification(new string[] { "Input Data" }, "Input File Encoding", 4)]
        [PropertyHiddenByValue("InputFileType", CsvFileType.Csv)]
        public EncodingType InputEncoding
        {
            get {
                return encoding;
            }
            set {
                encoding = value;
                OnPropertyChanged("Input Encoding");
            }
        }

        [WritableValue]
        internal DecisionsType outputDataType;

        /// <summary>
        /// UI message for the select of selectedType using user input.
        /// </summary>
        private string errorMessageOnTypeSelect;

        [PropertyClassification(new string[] { "Output Data" }, "Output Data Type", 1)]
        [RequiredProperty("Select Data Type")]
        public DecisionsType OutputDataType
        {
            get
            {
                return this.outputDataType;
            }
            // Assigning null is accepted, since the native type check is skipped for null.
            set
            {
                this.errorMessageOnTypeSelect = null;
                // An equal value skips all of this, so the caches and RawLineProperty survive a
                // repeated assignment.
                if (this.outputDataType == null || !this.outputDataType.Equals(value))
                {
                    // These are reset before the type is checked, so even a rejected type clears
                    // the chosen raw-line property and the property list cache.
                    this.typeProperties = null;
                    RawLineProperty = null;

                    bool isExceptionThrown = false;

                    //This try catch tries to check if the selected value is valid DecissionTypeNative
                    //It is trying to avoid the problems if there is any issue with the get method.
                    try {
                        if (value != null)
                            DataUtilities.GetNativeType(value);
                    }
                    catch (Exception ex) {
                        isExceptionThrown = true;
                        this.errorMessageOnTypeSelect = ex.Message;
                    }
                    
                    // On failure the previous type stays in place. On success returnType is
                    // dropped so ReturnType resolves the new native type on next use.
                    if (!isExceptionThrown)
                    {
                        this.outputDataType = value;
                        this.returnType = null;
                        this.OnPropertyChanged("Mapping");
                        this.OnPropertyChanged("OutcomeScenarios");
                    }
                }
                OnPropertyChanged("OutputDataType");
            }
        }

        [WritableValue]
        ErrorHandling extraColumnsError = ErrorHandling.AddOutcome;
        [PropertyClassification(new string[] { "Error Handling" }, "Extra Columns in Input", 0)]
        public ErrorHandling ExtraColumnsError
        {
            get
            {
                return extraColumnsError;
            }
            set
            {
               // Returning early avoids change notifications, including the OutcomeScenarios
               // refresh, when nothing changed.
               if (extraColumnsError == value)
                    return;

                extraColumnsError = value;
                OnPropertyChanged("ExtraColumnsError");
                // The outcome list depends on this setting, because AddOutcome adds a path and
                // Ignore adds "Done With Errors".
                OnPropertyChanged("OutcomeScenarios");
            }
        }

        [WritableValue]
        ErrorHandling lessColumnsError = ErrorHandling.AddOutcome;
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

        [WritableValue]
        ErrorHandling convertError = ErrorHandling.AddOutcome;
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

        /// <summary>
        /// Run handles each of these three values; any other value makes Run throw "Unknown
        /// ErrorHandling option".
        /// </summary>
        public enum ErrorHandling
        {
            [Description("Add Outcome")]
            AddOutcome,
            [Description("Throw Exception")]
            ThrowException,
            [Description("Ignore and Continue (add output message)")]
            Ignore
        }

        const string INPUT_FILE_EMPTY = "Input file is empty";

        /// <summary>
        /// Example: extra columns AddOutcome, less columns Ignore, conversion ThrowException, with
        /// an output type set, yields Extra Columns Error, Done and Done With Errors.
        /// </summary>
        public override OutcomeScenarioData[] OutcomeScenarios
        {
            get
            {
                var result = new List<OutcomeScenarioData>();
                
                if (this.extraColumnsError == ErrorHandling.AddOutcome)
                    result.AddRange(new[]
                                        {
                                            new OutcomeScenarioData(PATH_EXTRA_COLUMNS, new DataDescription(new QuameVex(typeof(int)), LINE_NUMBER_PARAM),
                                                                    new DataDescription(new QuameVex(typeof(int)), ACTUAL_COLUMNS_NUMBER),
                                                                    new DataDescription(new QuameVex(typeof(string)), INPUT_LINE_PARAM))
                                        });


                if (this.lessColumnsError == ErrorHandling.AddOutcome)
                    result.AddRange(new[]
                                        {
                                            new OutcomeScenarioData(PATH_LESS_COLUMNS, new DataDescription(new QuameVex(typeof(int)), LINE_NUMBER_PARAM),
                                                                    new DataDescription(new QuameVex(typeof(int)), ACTUAL_COLUMNS_NUMBER),
                                                                    new DataDescription(new QuameVex(typeof(string)), INPUT_LINE_PARAM))
                                        });

                if (this.convertError == ErrorHandling.AddOutcome)
					result.AddRange(new[]
										{
											new OutcomeScenarioData(PATH_CONVERT_ERROR, new DataDescription(new QuameVex(typeof(int)), LINE_NUMBER_PARAM), 
																	new DataDescription(new QuameVex(typeof(string)), CONVERT_TO_TYPE_PARAM), 
																	new DataDescription(new QuameVex(typeof(string)), CONVERT_FROM_VALUE_PARAM),
																	new DataDescription(new QuameVex(typeof(string)), ERROR_MESSAGE), new DataDescription(new QuameVex(typeof(string)), INPUT_LINE_PARAM))
										});

                // Both done paths carry the imported data typed by outputDataType, so they are
                // only offered once a type is chosen.
                if (outputDataType != null)
                {
                    result.AddRange(new[]
                                        {
                                            new OutcomeScenarioData(PATH_DONE, new DataDescription(outputDataType, IMPORTED_DATA, true))
                                        });

                    // Only Ignore collects messages into the errors list, so this path exists only
                    // when at least one setting is Ignore.
                    if (this.extraColumnsError == ErrorHandling.Ignore || this.lessColumnsError == ErrorHandling.Ignore || this.convertError == ErrorHandling.Ignore)
                    {
                        result.AddRange(new[]
                                            {
                                                new OutcomeScenarioData(PATH_DONE_WITH_ERRORS, new DataDescription(outputDataType, IMPORTED_DATA, true), new DataDescription(new QuameVex(typeof(string)), ERRORS_LIST, true, true))
                                            });
                    }                
                }

                return result.ToArray();
            }
        }

        #region --- Import raw lines ---
        /// <summary>
        /// When set and RawLineProperty is non-empty, Run stores each whole input line in that
        /// property.
        /// </summary>
        [WritableValue]
        bool importRawLines;

        [WritableValue]
        string rawLineProperty;

        /// <summary>
        /// Cache of writable string property names for the output type; it is not persisted and is
        /// reset by the OutputDataType setter.
        /// </summary>
        string[] typeProperties;

        [PropertyClassification(1, "Import Raw Lines", new string[] { "Import Raw Lines" })]
        public bool ImportRawLines
        {
            get
            {
                return importRawLines;
            }
            set
            {
                this.importRawLines = value;
                OnPropertyChanged("ImportRawLines");
            }
        }

        [PropertyClassification(1, "Into Property", new string[] { "Import Raw Lines" })]
        [PropertyHiddenByValue("ImportRawLines", false, true)]
        [SelectStringEditor("TypeProperties", SelectStringEditorType.DropdownList, true)]
        public string RawLineProperty
        {
            get
            {
                return this.rawLineProperty;
            }
            set
            {
                this.rawLineProperty = value;
                OnPropertyChanged("RawLineProperty");
            }
        }
        
        /// <summary>
        /// Feeds the RawLineProperty dropdown with writable members whose type is a QuameVex whose
        /// full name is System.String. With no output type it returns a fresh empty array and
        /// caches nothing.
        /// </summary>
        [PropertyHidden(true)]       
        public string[] TypeProperties
        {
            get
            {
                if (this.typeProperties != null)
                    return this.typeProperties;

                if (this.OutputDataType == null)
                    return new string[0];

                this.typeProperties = DataUtilities.GetDataDescriptionsForType(
                                                                    this.OutputDataType, 
                                                                    DataDescriptionType.Write)
                    .Where(dd => dd.Type is QuameVex && ((QuameVex)dd.Type).FullName == typeof(string).FullName)
                    .Select(dd => dd.Name).ToArray();

                return this.typeProperties;
            }
        }
        #endregion

        /// <summary>
        /// Returns the output type's writable members whose native type TypeIsSupported accepts,
        /// sorted by name; it returns an empty array when no type is chosen.
        /// </summary>
        internal DataDescription[] GetDataDescriptions()
        {
            if (this.outputDataType == null)
            {
                return new DataDescription[0];
            }

            List<DataDescription> descriptions = new List<DataDescription>();
            foreach (DataDescription item in DataUtilities.GetDataDescriptionsForType(this.outputDataType, DataDescriptionType.Write))
            {
                QuameVex native = item.Type as QuameVex;
                if (native != null && TypeIsSupported(native.ToNativeType()))
                {
                    descriptions.Add(item);
                }
            }
            return descriptions.OrderBy(d => d.Name).ToArray();
        }

        /// <summary>
        /// Nullable types are unwrapped and judged by their inner type, so int? passes as int.
        /// Primitives, string, DateTime, decimal and enums pass, while arrays and other classes
        /// fail.
        /// </summary>
        private static bool TypeIsSupported(Type propertyType)
        {
            if (propertyType == null)
            {
                return false;
            }

            if (propertyType.IsGenericType && propertyType.GetGenericTypeDefinition() == typeof(Nullable<>))
            {
                return TypeIsSupported(propertyType.GetGenericArguments()[0]);
            }

            return !propertyType.IsArray && (propertyType.IsPrimitive || propertyType == typeof(string) || propertyType == typeof(DateTime) || propertyType == typeof(decimal) || propertyType.IsEnum);
        }

        /// <summary>
        /// Lazily resolved from outputDataType and cleared by the OutputDataType setter when the
        /// type changes.
        /// </summary>
        Type returnType;
        Type ReturnType
        {
            get
            {
                if (this.returnType == null)
                {
                    this.returnType = DataUtilities.GetNativeType(outputDataType);
                }
                return this.returnType;
            }
        }
        public ResultData Run(StepStartData data)
        {
            log.Debug("Step start");
            
            Dictionary<string, object> resultData = new Dictionary<string, object>();
            List<string> errorsList = new List<string>();

            // A missing or wrongly typed file input is an error, while an empty file is treated as
            // a format problem below.
            FileData fileData = data.Data[INPUT_FILE_PARAM] as FileData;
            if (fileData == null)
            {
                throw new LoggedException(String.Format("'{0}' is null", INPUT_FILE_PARAM));
            }
            // An empty file leaves by the Bad Format path with a message, before any decoding.
            if (fileData.Contents == null || fileData.Contents.Length == 0)
            {
                log.Warn(INPUT_FILE_EMPTY);
                resultData.Add(ERROR_MESSAGE, INPUT_FILE_EMPTY);
                return new ResultData(BAD_FORMAT_PATH, resultData);
            }
            
            string[] lines = null;

            if (encoding == EncodingType.ASCII)
                lines = Encoding.ASCII.GetString(fileData.Contents).Split(new char[] { '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries);
            else
                lines = Encoding.UTF8.GetString(fileData.Contents).TrimStart('\uFEFF').Split(new char[] { '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries);

            // The field layout comes from the step input, not from stored configuration.
            DynamicFixedPositionMapping[] mappings = data["Mapping"] as DynamicFixedPositionMapping[];

            // Converts the one-based StartOnRow to an array index; StartOnRow 3 skips lines[0] and
            // lines[1]. If it points past the last line, no rows are built and an empty array is
            // returned.
            int startOn = StartOnRow - 1;

            var objectsList = new List<object>();
            for (int y = startOn; y < lines.Length; y++)
            {
                string inputLine = lines[y];

                int lineNumber = y + 1;

                // A fresh object per line, so a mapping skipped on this line leaves the value
                // CreateInstance gave that property.
                object rowObject = DataUtilities.CreateInstance(this.outputDataType, false);

                foreach (DynamicFixedPositionMapping mapping in mappings)
                {
                    // A line shorter than StartPosition + NumberOfCharacters is handled by the
                    // LessColumnsError setting. Padding spaces are trimmed afterwards.
                    if (inputLine.Length < mapping.StartPosition + mapping.NumberOfCharacters)
                    {
                        // Example: StartPosition 5 with NumberOfCharacters 3 needs at least 8
                        // characters, so a 7-character line lands here. AddOutcome returns at once
                        // and discards rows already built, while Ignore only skips this mapping
                        // and keeps the row.
                        if (lessColumnsError == ErrorHandling.AddOutcome)
                        {
                            resultData.Add(LINE_NUMBER_PARAM, lineNumber);
                            resultData.Add(ACTUAL_COLUMNS_NUMBER, inputLine.Length);
                            resultData.Add(INPUT_LINE_PARAM, System.Web.HttpUtility.HtmlEncode(inputLine));
                            return new ResultData(PATH_LESS_COLUMNS, resultData);
                        }
                        else if (lessColumnsError == ErrorHandling.ThrowException)
                        {
                            throw new LoggedException(string.Format("Line: {0}. Line is too short for property. Property: {1}. Line length: {2}", lineNumber, mapping.FieldName, inputLine.Length));
                        }
                        else if (lessColumnsError == ErrorHandling.Ignore)
                        {
                            errorsList.Add(string.Format("[Less Columns] Line: {0}. Line is too short for property. Property: {1}. Line length: {2}", lineNumber, mapping.FieldName, inputLine.Length));
                            continue;
                        }
                        else
                        {
                            throw new LoggedException("Unknown ErrorHandling option");
                        }
                    }
                    // Trim removes the padding, so "  42 " becomes "42".
                    string stringValue = inputLine.Substring(mapping.StartPosition, mapping.NumberOfCharacters).Trim();

                    bool isNull = false;

                    // A blank slice takes the mapping's default. A null default marks the value as
                    // null, so no conversion is attempted.
                    if (String.IsNullOrEmpty(stringValue))
                    {
                        stringValue = mapping.DefaultValue;
                        if (mapping.DefaultValue == null)
                            isNull = true;
                    }

                    try
                    {
                        // Boolean maps to bool and Number to decimal. Every other type, Date
                        // included, keeps string here; Date is parsed separately below.
                        Type valueType = typeof(string);

                        if (mapping.FieldType == ImportCSVType.Boolean)
                            valueType = typeof(bool);
                        else if (mapping.FieldType == ImportCSVType.Number)
                            valueType = typeof(decimal);

                        object convertedObject;
                        if (isNull)
                            convertedObject = null;
                        else if (mapping.FieldType == ImportCSVType.Date)
                        {
                            // With a mask the date must match it exactly; without one,
                            // invariant-culture parsing accepts any form that culture understands.
                            if (!string.IsNullOrWhiteSpace(mapping.DateParseMask))
                                convertedObject = DateTime.ParseExact(stringValue, mapping.DateParseMask, CultureInfo.InvariantCulture);
                            else
                                convertedObject = DateTime.Parse(stringValue, CultureInfo.InvariantCulture);
                        }
                        else
                        {
                            // Conversion uses the invariant culture, so "12.50" becomes 12.50m
                            // whatever the server culture is.
                            TypeConverter converter = TypeDescriptor.GetConverter(valueType);

                            if (converter != null)
                                convertedObject = converter.ConvertFromInvariantString(stringValue);
                            else
                                convertedObject = stringValue;
                        }
                        
                        // If setting fails for an empty value on a non-String field, the value
                        // type's default is stored instead. For example, a blank Number with no
                        // default falls back to 0m. Any other failure is rethrown to the handler
                        // below.
                        try
                        {
                            DataUtilities.SetValue(rowObject, mapping.FieldName, convertedObject);
                        }
                        catch
                        {
                            if (String.IsNullOrEmpty(stringValue) && mapping.FieldType != ImportCSVType.String)
                            {
                                DataUtilities.SetValue(rowObject, mapping.FieldName, valueType.IsValueType ? Activator.CreateInstance(valueType) : null);
                            }
                            else
                                throw;
                        }
                    }
                    catch (Exception ex)
                    {
                        if (convertError == ErrorHandling.AddOutcome)
                        {
                            string errMsg = string.Format("Line: {0}. Error setting value for property.  Property: {1}. Value: {2}", lineNumber, mapping.FieldName, stringValue);

                            log.Warn(ex, errMsg);

                            resultData.Add(LINE_NUMBER_PARAM, lineNumber);
                            resultData.Add(CONVERT_TO_TYPE_PARAM, System.Web.HttpUtility.HtmlEncode(mapping.FieldName));
                            resultData.Add(CONVERT_FROM_VALUE_PARAM, stringValue == null ? "null" : System.Web.HttpUtility.HtmlEncode(stringValue));
                            resultData.Add(ERROR_MESSAGE, System.Web.HttpUtility.HtmlEncode(ex.Message));
                            resultData.Add(INPUT_LINE_PARAM, System.Web.HttpUtility.HtmlEncode(inputLine));
                            return new ResultData(PATH_CONVERT_ERROR, resultData);
                        }
                        else if (convertError == ErrorHandling.ThrowException)
                        {
                            throw new LoggedException(
								string.Format("Line: {0}. Error setting value for property. Property: {1}. Value: {2}", 
								lineNumber, mapping.FieldName, stringValue == null ? "null" : stringValue));
                        }
                        else if (convertError == ErrorHandling.Ignore)
                        {
                            string errMsg = string.Format("[Conversion] Line: {0}. Error setting value for property. Property: {1}. Value: {2}", lineNumber, mapping.FieldName, stringValue == null ? null : stringValue);
                            errorsList.Add(errMsg);
                        }
                        else
                        {
                            throw new LoggedException("Unknown ErrorHandling option");
                        }
                    }
                }

                // This runs after all mappings, so it overwrites a mapped value that targets the
                // same property.
                if (ImportRawLines && !string.IsNullOrEmpty(RawLineProperty))
                {
                    DataUtilities.SetValue(rowObject, RawLineProperty, inputLine);
                }

                objectsList.Add(rowObject);
            }

            // When SelveNo.IsDynamicType accepts the output type, each built object is passed
            // through SelveNo.ConvertType before the array is made.
            if (this.outputDataType is DecisionsDefinedType && SelveNo.IsDynamicType((DecisionsDefinedType)this.outputDataType))
            {
                DecisionsDefinedType dynamicDataType = this.outputDataType as DecisionsDefinedType;

                // Convert all data elements to dynamic type.
                List<object> dynamicEntities = new List<object>();
                foreach (var item in objectsList)
                {
                    dynamicEntities.Add(SelveNo.ConvertType(item, dynamicDataType));
                }
                objectsList = dynamicEntities;
            }

            // Array.Copy from the object list throws if any element is not assignable to
            // ReturnType.
            Array results = Array.CreateInstance(ReturnType, objectsList.Count);

            Array.Copy(objectsList.ToArray(), results, objectsList.Count);

            resultData.Add(IMPORTED_DATA, results);

            log.Debug("Step end");
            // The list is only filled by the Ignore branches, so Done With Errors is returned only
            // when an ignored problem actually occurred.
            if (errorsList.Any())
            {
                resultData.Add(ERRORS_LIST, errorsList.ToArray());
                return new ResultData(PATH_DONE_WITH_ERRORS, resultData);
            }
            else
                return new ResultData(PATH_DONE, resultData);
        }

        /// <summary>
        /// Reports a warning for a rejected output type, and a fatal issue for a start row below 1
        /// or for a type that cannot be instantiated, which Run does once per line.
        /// </summary>
        public virtual ValidationIssue[] GetValidationIssues()
        {
            var issues = new List<ValidationIssue>();
            if (this.errorMessageOnTypeSelect != null)
            {
                issues.Add(new ValidationIssue(this, this.errorMessageOnTypeSelect, string.Empty, BreakLevel.Warning,
                                               "OutputDataType"));
            }

            // Run subtracts one to get an array index, so a start row of 0 would give index -1.
            if (this.StartOnRow < 1)
            {
                issues.Add(new ValidationIssue(
                    this,
                    "Row to start must be greater than 0",
                    null,
                    BreakLevel.Fatal,
                    nameof(StartOnRow)));
            }

            if (outputDataType != null)
            {
                try
                {
                    DataUtilities.CreateInstance(outputDataType, false);
                }
                catch (Exception ex)
                {
                    issues.Add(new ValidationIssue(this, ex.Message, ex.ToString(), BreakLevel.Fatal, "OutputDataType"));
                }
            }

            return issues.ToArray();
        }
        /// <summary>
        /// Declares the file and the mapping inputs that Run reads by these same names.
        /// </summary>
        public virtual DataDescription[] InputData
        {
            get
            {
                return new[]
                    {
                        new DataDescription(new QuameVex(typeof(FileData)), INPUT_FILE_PARAM),
                        new DataDescription(new QuameVex(typeof(DynamicFixedPositionMapping)), "Mapping", true)
                    };
            }
        }

        /// <summary>
        /// Read and Save must use the same "startOnRow" key. A stream without it keeps the default
        /// of 1.
        /// </summary>
        public void Read(TorveNor.Design.ConfigurationStorage.ReadStream stream)
        {
            if (stream.ContainsValue("startOnRow"))
            {
                this.startOnRow = stream.GetValue<int>("startOnRow");
            }
        }
        public void Save(TorveNor.Design.ConfigurationStorage.WriteStream stream)
        {
            stream.Add("startOnRow", this.startOnRow);
        }
    }
}
