/*
 * Turns the rows of a database query into the single output of a flow step. Run asks the subclass
 * for a statement through GetSqlStatement, runs it with RunQuery, and lets GetReturnData shape the
 * rows by ReturnDataOption. The rows become a typed list (directly or through a converter flow),
 * an array of DynamicDataRow, or a CSV FileData, always under OutputVariableName. The step's
 * InputData and OutcomeScenarios are computed from the return option, converter flow, output type
 * and output name, so every setter of those values raises change notices for the affected lists.
 * Any exception during Run leaves on the error path, carrying the message and the full exception
 * text.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TorveNor.Data.DataTypes;
using TorveNor.Data.ORMapper;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.DataStructure;
using TorveNor.Design.Flow;
using TorveNor.Design.Flow.CoreSteps;
using TorveNor.Design.Flow.CoreSteps.CSV;
using TorveNor.Design.Flow.CoreSteps.StandardSteps;
using TorveNor.Design.Flow.Mapping;
using TorveNor.Design.Properties;
using TorveNor.Design.Properties.Attributes;
using TorveNor.ServiceLayer.Services.DatabaseIntegration.DefinitionServices;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Utilities.Data;
using TorveNor.Utilities.validation.Rules;

namespace TorveNor.ServiceLayer.Services.DatabaseIntegration.FlowSteps
{
    /// <summary>
    /// Base for database steps that return rows: as a list of an output type (directly or through
    /// a converter flow), as dynamic data rows, or as a CSV file.
    /// </summary>
    [Writable]
    public abstract class BaseReturnOptionStep : BaseDatabaseStep, ISyncStep
    {
        /// <summary>
        /// Selects which branch GetReturnData and OutcomeScenarios take, and which settings the
        /// editor shows.
        /// </summary>
        [WritableValue]
        private QueryDataReturnOption returnDataOption;

        [WritableValue]
        private DecisionsType outputType;

        [WritableValue]
        protected string outputVariableName;

        /// <summary>
        /// True until the output name is set by hand, so a default name may still be filled in.
        /// </summary>
        [WritableValue]
        protected bool isNewParametersDefinedfromObject = true;

        /// <summary>
        /// When this is cleared, the setter also clears ConverterFlowId, so a stale flow id never
        /// survives.
        /// </summary>
        [WritableValue]
        private bool isConvertationRequired;

        [WritableValue]
        private string converterFlowId;

        [WritableValue]
        private bool outputHeaderRow = true;

        [WritableValue]
        private CSVSeparator delimiter;

        /// <summary>
        /// Runtime caches that are not persisted: both are filled lazily by their properties.
        /// </summary>
        private Flow converterFlow;
        private DecisionsType dynamicDefinitionType;

        /// <summary>
        /// The name of the outcome the rows leave on.
        /// </summary>
        public abstract string ExitPointName { get; }

        [PropertyClassification(0, "Table Name", "Database Information")]
        [ReadonlyEditor]
        public virtual string TableName
        {
            get
            {
                // A placeholder text is shown instead of throwing while no definition is loaded.
                if (DatabaseObjectDefinition == null) return "Table not Found";
                return DatabaseObjectDefinition.EntityName;
            }
            // The setter discards any value, so the shown name always comes from the definition.
            set
            {
            }
        }

        [PropertyClassification(1, "Connection Name", "Database Information")]
        [ReadonlyEditor]
        public virtual string DBConnectionName
        {
            get
            {
                if (DatabaseObjectDefinition == null) return "DB Connection not Found";
                return DatabaseObjectDefinition.DatabaseName;
            }
            set
            {
            }
        }

        [PropertyClassification(0, "Return Data Option", "Output Settings")]
        public QueryDataReturnOption ReturnDataOption
        {
            get { return returnDataOption; }
            set
            {
                returnDataOption = value;
                // InputData and OutcomeScenarios both read ReturnDataOption, so their notices are
                // raised with this one to make the designer rebuild the inputs and exits.
                OnPropertyChanged("ReturnDataOption");
                OnPropertyChanged("OutcomeScenarios");
                OnPropertyChanged("InputData");
            }
        }

        [PropertyHiddenByValue("ReturnDataOption", QueryDataReturnOption.ReturnListData, false)]
        [PropertyClassification(1, "Output Type", "Output Settings")]
        public DecisionsType OutputType
        {
            get { return outputType; }
            set
            {
                outputType = value;
                OnPropertyChanged("OutputType");
                // The list exit of OutcomeScenarios is typed by OutputType, so it must be
                // recomputed.
                OnPropertyChanged("OutcomeScenarios");
            }
        }

        [PropertyHiddenByValue("ReturnDataOption", QueryDataReturnOption.ReturnListData, false)]
        [PropertyClassification(2, "Use Converter Flow", "Output Settings")]
        public bool IsConvertationRequired
        {
            get { return isConvertationRequired; }
            set
            {
                isConvertationRequired = value;
                // The id is cleared through its property, so that setter's InputData notice fires
                // and the converter inputs disappear.
                if (!isConvertationRequired)
                    ConverterFlowId = null;
                OnPropertyChanged("IsConvertationRequired");
            }
        }

        [PropertyHiddenByValue("IsConvertationRequired", true, false)]
        [PropertyClassification(3, "Converter Flow", "Output Settings")]
        [ConverterFlowIdPicker]
        public string ConverterFlowId
        {
            get { return converterFlowId; }
            set
            {
                // The equality guard skips notices when nothing changes, for example when a null
                // id is cleared again.
                if (converterFlowId != value)
                {
                    converterFlowId = value;
                    OnPropertyChanged("ConverterFlowId");
                    OnPropertyChanged("InputData");
                }
            }
        }

        /// <summary>
        /// The converter flow, reloaded whenever the id no longer matches the loaded flow.
        /// </summary>
        [PropertyHidden]
        protected Flow ConverterFlow
        {
            get
            {
                // A null id drops the cache. Otherwise the flow is fetched only when none is
                // cached or the cached flow's Id differs; changing the id from A to B finds cached
                // A mismatched and loads B.
                if (ConverterFlowId == null)
                    converterFlow = null;
                else if (converterFlow == null || converterFlow.Id != ConverterFlowId)
                    converterFlow = FlowEngine.GetFlow(ConverterFlowId);
                return converterFlow;
            }
        }

        [EmptyStringRule]
        [PropertyClassification(4, "Output Variable Name", "Output Settings")]
        public virtual string OutputVariableName
        {
            get { return outputVariableName; }
            set
            {
                outputVariableName = value;
                // Marks the name as set by hand, so no default name replaces it afterwards.
                isNewParametersDefinedfromObject = false;
                OnPropertyChanged("OutputVariableName");
                OnPropertyChanged("OutcomeScenarios");
            }
        }

        [PropertyHiddenByValue("ReturnDataOption", QueryDataReturnOption.ReturnFileData, false)]
        [PropertyClassification(0, "CSV Delimiter", "CSV Settings")]
        public CSVSeparator Delimiter
        {
            get { return delimiter; }
            set
            {
                delimiter = value;
                OnPropertyChanged("Delimiter");
            }
        }

        [PropertyHiddenByValue("ReturnDataOption", QueryDataReturnOption.ReturnFileData, false)]
        [PropertyClassification(1, "Output Header Row", "CSV Settings")]
        public bool OutputHeaderRow
        {
            get { return outputHeaderRow; }
            set
            {
                outputHeaderRow = value;
                OnPropertyChanged("OutputHeaderRow");
            }
        }

        /// <summary>
        /// The type generated for the definition; null while it is not generated.
        /// </summary>
        protected DecisionsType DynamicDefinitionType
        {
            get
            {
                // Resolved on first use only; if no type name is found the field stays null and
                // the lookup is retried on the next read.
                if (dynamicDefinitionType == null && DatabaseObjectDefinition != null)
                {
                    string typeName = DatabaseDataService.Instance.GetDynamicTypeName(UserContextHolder.GetCurrent(), DatabaseObjectDefinition.DefinitionId);
                    if (typeName != null)
                        dynamicDefinitionType = DataStructureService.Instance.GetDecisionsTypeByFullName(UserContextHolder.GetCurrent(), typeName);
                }
                return dynamicDefinitionType;
            }
        }

        /// <summary>
        /// The statement Run sends; steps that run otherwise override Run instead.
        /// </summary>
        public virtual ReturnSetSQLStatement GetSqlStatement(StepStartData data)
        {
            // Run catches this exception, so a step that neither overrides this nor Run ends on
            // the error path with this message.
            throw new NotSupportedException(GetType().Name + " does not build a row statement.");
        }

        public virtual ResultData Run(StepStartData data)
        {
            try
            {
                // Order is statement, then query, then shaping; a failure at any stage goes to the
                // catch below.
                ReturnSetSQLStatement statement = GetSqlStatement(data);
                QueryPreview query = RunQuery(data, statement);
                return new ResultData(ExitPointName, GetReturnData(data, query));
            }
            catch (Exception ex)
            {
                // The error outcome carries both the short message and the full exception text,
                // including the stack.
                Dictionary<string, object> errorData = new Dictionary<string, object>()
                {
                    { ERROR_MESSAGE_VAR_NAME, ex.Message },
                    { ERROR_MESSAGE_FULL_VAR_NAME, ex.ToString() }
                };
                return new ResultData(ERROR_PATH, errorData);
            }
        }

        /// <summary>
        /// The rows in the form the return option asks for, under the output name.
        /// </summary>
        protected Dictionary<string, object> GetReturnData(StepStartData data, QueryPreview query)
        {
            Dictionary<string, object> result = new Dictionary<string, object>();
            // The row pairing below runs only when OutputType is a defined type; built-in types
            // skip it.
            DecisionsDefinedType lookupType = OutputType as DecisionsDefinedType;
            if (ReturnDataOption != QueryDataReturnOption.ReturnFileData && lookupType != null)
            {
                // Applies to the list and dynamic options but never to CSV output; null Rows is
                // passed as an empty array.
                ReturnStepHelper.UpdateRowDataPair(query.Rows ?? new RowInfo[0], lookupType.DefinitionId);
            }

            // A list without a converter id becomes an array whose element type is OutputType's
            // native type; a list with an id goes through ConverterFlow instead.
            if (ReturnDataOption == QueryDataReturnOption.ReturnListData && ConverterFlowId == null)
            {
                result.Add(OutputVariableName, ReturnStepHelper.GetDynamicList(data, query, OutputType).ToArray(DataUtilities.GetNativeType(OutputType)));
            }
            else if (ReturnDataOption == QueryDataReturnOption.ReturnListData)
            {
                result.Add(OutputVariableName, ReturnStepHelper.GetConverteredRows(data, query, ConverterFlow).ToArray());
            }
            else if (ReturnDataOption == QueryDataReturnOption.ReturnFileData)
            {
                // Header row and delimiter come from the CSV settings, which are shown only for
                // this option.
                result.Add(OutputVariableName, ReturnStepHelper.GetCSVFileData(query, OutputHeaderRow, Delimiter));
            }
            else if (ReturnDataOption == QueryDataReturnOption.ReturnDynamicData)
            {
                result.Add(OutputVariableName, ReturnStepHelper.GetDynamicDataRows(query).ToArray());
            }
            // If the option matches no branch the dictionary is empty and the exit carries no
            // value.
            return result;
        }

        /// <summary>
        /// A converter flow's inputs other than its DynamicDataRow become inputs of this step.
        /// </summary>
        public override DataDescription[] InputData
        {
            get
            {
                List<DataDescription> inputs = new List<DataDescription>(base.InputData);
                // Extra inputs appear only for the list option with a loaded converter flow; that
                // flow's DynamicDataRow inputs are left out, and its other inputs become inputs of
                // this step.
                if (ReturnDataOption == QueryDataReturnOption.ReturnListData && ConverterFlow != null)
                    inputs.AddRange(ConverterFlow.InputData.Where(d => d.Type.GetNativeType() != typeof(DynamicDataRow)));
                return inputs.ToArray();
            }
        }

        /// <summary>
        /// The error path, and the exit carrying the output in the form of the return option;
        /// the exit carries no data while the output name or type is missing.
        /// </summary>
        public override OutcomeScenarioData[] OutcomeScenarios
        {
            get
            {
                List<OutcomeScenarioData> outcomes = new List<OutcomeScenarioData>(base.OutcomeScenarios);
                DataDescription output = null;
                // A blank or whitespace output name leaves the exit without data.
                if (!string.IsNullOrWhiteSpace(OutputVariableName))
                {
                    if (ReturnDataOption == QueryDataReturnOption.ReturnFileData)
                    {
                        output = new DataDescription(typeof(FileData), OutputVariableName);
                    }
                    else if (ReturnDataOption == QueryDataReturnOption.ReturnDynamicData)
                    {
                        output = new DataDescription(typeof(DynamicDataRow), OutputVariableName) { IsList = true };
                    }
                    else if (OutputType != null)
                    {
                        output = new DataDescription(OutputType, OutputVariableName) { IsList = true };
                    }
                }
                // The exit named by ExitPointName is always added after the base outcomes, with
                // data only when an output was built.
                outcomes.Add(output == null ? new OutcomeScenarioData(ExitPointName) : new OutcomeScenarioData(ExitPointName, new DataDescription[] { output }));
                return outcomes.ToArray();
            }
        }
    }
}
