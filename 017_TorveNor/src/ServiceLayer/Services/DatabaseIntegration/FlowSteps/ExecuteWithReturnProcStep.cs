/*
 * Runs a stored procedure as a flow step and returns both its result rows and its output parameter
 * values. The procedure definition is loaded lazily from its stored id and cached. Input and
 * output parameter lists are derived from that definition through the database driver, and the
 * designer shows them as step inputs and as data on the success outcome. Run builds one parameter
 * list from flow data, sets each parameter's direction, lets the driver adjust the list, executes
 * the query and shapes the rows by the chosen return option. Output values are mapped back to flow
 * names; any exception leads to the error outcome instead.
 */
using TorveNor.Utilities.validation.Rules;
using TorveNor.Data;
using System.Linq;
using System.Data;
using TorveNor;
using System.ComponentModel;
using TorveNor.Utilities.validation;
using TorveNor.Design.Flow;
using TorveNor.Design.Flow.Mapping;
using TorveNor.Data.DataTypes;
using TorveNor.Data.ORMapper;
using System.Collections.Generic;
using TorveNor.Utilities;
using TorveNor.Utilities.Data;
using System;
using TorveNor.ServiceLayer.Services.DatabaseIntegration.DefinitionServices;
using TorveNor.Design.Properties;
using TorveNor.Design.Flow.CoreSteps;
using TorveNor.ServiceLayer.Services.DatabaseIntegration.IntegrationDefinitions;
using TorveNor.Design.Properties.Attributes;
using TorveNor.Design.ConfigurationStorage.Attributes;

#pragma warning disable 1591

namespace TorveNor.ServiceLayer.Services.DatabaseIntegration.FlowSteps
{
    [CategoryClassification(0, "Step Information")]
    [CategoryClassification(1, "Advanced")]
    [CategoryClassification(2, "Enviroment")]
    [CategoryClassification(3, "Output Settings")]
    [CategoryClassification(4, "CSV Settings")]
    [ValidationRules]
    [Writable]
    public class ExecuteWithReturnProcStep : BaseReturnOptionStep, ISyncStep, IDataProducer, IDataConsumer
    {
        /// <summary>
        /// Persisted key of the procedure definition; every lazy fetch of Procedure depends on it,
        /// and an empty value makes Procedure null.
        /// </summary>
        [WritableValue]
        protected string procedureId;

        /// <summary>
        /// Shared by ExitPointName, the added outcome scenario and the ResultData of a successful
        /// run, so all three name the same exit.
        /// </summary>
        protected const string OUTCOME_PATH = "Exec";
        /// <summary>
        /// Not persisted; filled on the first read of Procedure.
        /// </summary>
        private DatabaseStoredProcedureDefinition procedure;
        [WritableValue]
        private DataDescription[] inputParameters;
        /// <summary>
        /// Starts false after construction or deserialization, so the first read of InputParameters
        /// rebuilds the list from the procedure even when persisted values exist. After that, only
        /// an empty array triggers another rebuild.
        /// </summary>
        private bool fetchInputParametersAfterRead;
        [WritableValue]
        protected DataDescription[] outputParameters;
        private bool fetchOutputParametersAfterRead;

        public ExecuteWithReturnProcStep()
        {

        }

        /// <summary>
        /// Defaults a new step to list output of the dynamic type, with the result variable named
        /// after the procedure, so reading Procedure here already fetches the definition.
        /// </summary>
        public ExecuteWithReturnProcStep(string procedureId)
        {
            this.procedureId = procedureId;
            this.ReturnDataOption = QueryDataReturnOption.ReturnListData;
            this.OutputType = DynamicDefinitionType;
            this.outputVariableName = Procedure.StoredProcName + "_Result";
        }

        protected DatabaseStoredProcedureDefinition Procedure
        {
            get
            {
                if (string.IsNullOrEmpty(procedureId))
                    return null;

                // A found definition is cached, but a null fetch result is not, so each later read
                // queries again.
                return procedure ?? (procedure = new ORM<DatabaseStoredProcedureDefinition>().Fetch(procedureId, false, false));
            }
        }

        [ReadonlyEditor]
        [PropertyClassification(0, "Procedure Name", "Database Information")]
        public override string TableName
        {
            get
            {
                // Reads the cache field rather than Procedure, so the fallback text shows until
                // something else has loaded the definition.
                if (procedure == null)
                    return "Procedure not Found";
                return procedure.EntityName;
            }
            set
            {
            }
        }

        [ReadonlyEditor]
        [PropertyClassification(1,"Connection Name","Database Information")]
        public override string DBConnectionName
        {
            get
            {
                if (procedure == null)
                    return "DB Connection not Found";

                return procedure.DatabaseName;
            }
            set
            {
            }
        }

        [EmptyStringRule]
        [PropertyClassification(0, "Output Variable Name", "Advanced")]
        public override string OutputVariableName
        {
            get
            {
                // Fills the default name only when the flag is still set and the name is empty.
                if (isNewParametersDefinedfromObject && string.IsNullOrEmpty(outputVariableName) && Procedure != null)
                {
                    outputVariableName = Procedure.StoredProcName + "_Result";
                }
                return outputVariableName;
            }
            set
            {
                outputVariableName = value;
                // Clearing the flag keeps a name set through the setter, even an empty one, from
                // being replaced by the default.
                isNewParametersDefinedfromObject = false;
            }
        }



        DataDescription[] InputParameters
        {
            get
            {
                // Rebuilt from the procedure on the first read per instance, or whenever the array
                // is empty.
                if (ArrayUtilities.IsEmpty(inputParameters) || !fetchInputParametersAfterRead)
                {
                    fetchInputParametersAfterRead = true;
                    inputParameters = ProcStepBuilder.GetParametersForProcedure(
                        this.Procedure, 
                        this.DatabaseDriver, 
                        ParameterDirection.Input);
                }

                return inputParameters;
            }

            set
            {
                inputParameters = value;
            }
        }

        DataDescription[] OutputParameters
        {
            get
            {
                // Follows the same rebuild rule as InputParameters, using its own flag.
                if (ArrayUtilities.IsEmpty(outputParameters) || !fetchOutputParametersAfterRead)
                {
                    fetchOutputParametersAfterRead = true;
                    outputParameters = ProcStepBuilder.GetParametersForProcedure(
                        this.Procedure, 
                        this.DatabaseDriver
                        ,ParameterDirection.Output);
                }

                return outputParameters;
            }

            set
            {
                outputParameters = value;
            }
        }

        public override OutcomeScenarioData[] OutcomeScenarios
        {
            get
            {
                List<OutcomeScenarioData> outcomes = new List<OutcomeScenarioData>(base.OutcomeScenarios);

                // If the base class already offers an exit with this name, the output parameters
                // are added to that scenario instead of adding a second one.
                OutcomeScenarioData outcomeSpecific = outcomes.FirstOrDefault(o => o.ExitPointName == OUTCOME_PATH);
                if (outcomeSpecific == null)
                {
                    outcomes.Add(new OutcomeScenarioData(OUTCOME_PATH, OutputParameters));
                }
                else
                {
                    foreach (DataDescription outputData in OutputParameters)
                    {
                        outcomeSpecific.AddOutputData(outputData);
                    }
                }

                return outcomes.ToArray();
            }
        }


        public override DataDescription[] InputData
        {
            get
            {
                List<DataDescription> inputs = new List<DataDescription>(base.InputData);

                // Procedure inputs are appended after the base step inputs, so they appear as
                // additional inputs of the step.
                if (ArrayUtilities.IsNotEmpty(InputParameters))
                {
                    inputs.AddRange(InputParameters);
                }

                return inputs.ToArray();
            }
        }


        public override string StepName
        {
            get
            {
                // With no definition, the name is just the prefix followed by an empty string.
                return "Exec With Return " + (Procedure == null ? string.Empty : Procedure.EntityName);
            }
        }

        /// <summary>
        /// Runs this instance.
        /// </summary>
        public override ResultData Run(StepStartData data)
        {
            try
            {
                // Throwing here sends the run to the error outcome through the catch below.
                if (Procedure == null)
                {
                    throw new LoggedException("Procedure Definition Not Found: " + procedureId);
                }

                List<ProcedureParam> paramList = new List<ProcedureParam>();
                foreach (DataDescription dd in InputParameters)
                {
                    ProcedureParam p = GetParamByDataDescription(dd, data.Data[dd.Name]);

                    // Checks the flow value against the parameter's converter and driver before it
                    // is added to the call.
                    DatabaseDefinitionsHelper.CheckPropertyValue(data.Data[dd.Name], p.TypeConverter, dd.Name, DatabaseDriver);
                    paramList.Add(p);
                }

                foreach (DataDescription param in OutputParameters)
                {
                    // The output named like the result variable holds the returned rows, not a
                    // procedure parameter, so it is not sent.
                    if (param.Name == OutputVariableName)
                    {
                        continue;
                    }

                    // A value missing from flow data is passed as null, because pure output
                    // parameters often have no input value.
                    if (InputParameters.Count(pr => param.Name == pr.Name) == 0)
                    {
                        // if a param was added to the output, then we don't need it in the input.
                        // also don't return the field as an output if we were also executing the proc
                        // with the same input
                        ProcedureParam p = GetParamByDataDescription(param, data.Data.ContainsKey(param.Name) ? data.Data[param.Name] : null);
                        paramList.Add(p);
                    }
                }

                // Direction depends on which lists name the parameter. For example, with inputs
                // [id] and outputs [id, total], the list is [id, total]: id becomes InputOutput
                // and total becomes Output.
                foreach (ProcedureParam p in paramList)
                {
                    if (InputParameters.Count(pr => p.Name == pr.Name) != 0 && OutputParameters.Count(pr => p.Name == pr.Name) != 0)
                    {
                        p.Direction = ParameterDirection.InputOutput;
                    }
                    else if (InputParameters.Count(pr => p.Name == pr.Name) == 0 && OutputParameters.Count(pr => p.Name == pr.Name) != 0)
                    {
                        p.Direction = ParameterDirection.Output;
                    }
                    else
                    {
                        p.Direction = ParameterDirection.Input;
                    }
                }

                // Captured before the driver may rename parameters, so MapPName can later restore
                // the flow names from these.
                List<string> formalParamNames = paramList.Select(x => x.Name).ToList();

                paramList = DatabaseDriver.ModifyParamsForStoredProc(paramList);
                var returnSetQuery = new ExecuteStoredProcedureWithReturn(
                    Procedure.StoredProcName,
                    Procedure.SchemaName,
                    paramList.ToArray()
                    )
                {
                      MustAddRefCursor = false ,
                      IsQuoted = Procedure.IsProcedureNameQuoted
                };
                // A timeout is applied only when the option is on and a value is set; otherwise
                // the command keeps its default.
                if (SpecifyQueryTimeout && QueryTimeout.HasValue)
                {
                    returnSetQuery.CommandTimeout = QueryTimeout;
                }
                QueryPreview query = RunQuery(data, returnSetQuery);

                var parameters = new Dictionary<string, object>();

                //update the static object list
                var lookupOType = OutputType as DecisionsDefinedType;
                // File output skips this step, since CSV text carries no typed rows to register.
                // Null rows are replaced by an empty array.
                if (ReturnDataOption != QueryDataReturnOption.ReturnFileData && lookupOType != null)
                {
                    ReturnStepHelper.UpdateRowDataPair(
                            query.Rows ?? new RowInfo[0],
                            lookupOType.DefinitionId);
                }

                // Only one branch adds the result variable. If the option matches none of them,
                // only the output parameters are returned.
                if (ReturnDataOption == QueryDataReturnOption.ReturnListData
                    && !IsConvertationRequired
                    && ConverterFlowId == null)
                {
                    // Without conversion, rows become an array of the output type's native type.
                    parameters.Add(OutputVariableName, ReturnStepHelper.GetDynamicList(data, query, OutputType).ToArray(DataUtilities.GetNativeType(OutputType)));
                }
                else if (ReturnDataOption == QueryDataReturnOption.ReturnListData && ConverterFlowId != null)
                {
                    // With a converter flow set, each row is passed through that flow.
                    parameters.Add(OutputVariableName, ReturnStepHelper.GetConverteredRows(data, query, ConverterFlow).ToArray());
                }
                else if (ReturnDataOption == QueryDataReturnOption.ReturnFileData)
                {
                    // Produces CSV text using the header-row option and the delimiter.
                    parameters.Add(OutputVariableName, ReturnStepHelper.GetCSVFileData(query, OutputHeaderRow, Delimiter));
                }
                else if (ReturnDataOption == QueryDataReturnOption.ReturnDynamicData)
                {
                    parameters.Add(OutputVariableName, ReturnStepHelper.GetDynamicDataRows(query).ToArray());
                }

                // Dictionary.Add throws on a duplicate key, which sends the run to the error
                // outcome.
                foreach (ProcedureParam pr in paramList.Where(pr => pr.Direction == ParameterDirection.InputOutput || pr.Direction == ParameterDirection.Output))
                {
                    parameters.Add(MapPName(formalParamNames, pr.Name), pr.Value);
                }
                // The driver may still reshape the output dictionary after the names are mapped
                // back.
                parameters = DatabaseDriver.ModifyOutputForStoredProc(parameters);
                return new ResultData(OUTCOME_PATH, parameters);
            }
            catch (Exception ex)
            {            
                // Both the short message and the full exception text are returned, so the flow can
                // show one and log the other.
                Dictionary<string, object> outParams = new Dictionary<string, object> 
                {             
                   {ERROR_MESSAGE_VAR_NAME, ex.Message}                   
                };

                outParams.Add(ERROR_MESSAGE_FULL_VAR_NAME, ex.ToString());

                return new ResultData(ERROR_PATH, outParams);
            }
        }

        /// <summary>
        /// Maps a parameter name back to its flow name. An exact match, or an empty name list,
        /// returns the name as is; otherwise the longest flow name the argument ends with wins. For
        /// example, with flow names ["id"], a driver name "p_id" maps to "id".
        /// </summary>
        string MapPName(List<string> pNames, string argName)
        {
            if(pNames==null || pNames.Count == 0 || pNames.Contains(argName)) return argName;
            // The longest suffix match wins, so when one flow name is a suffix of another, the
            // longer name is chosen whatever the list order.
            var rv = pNames.Where(x => argName.EndsWith(x)).OrderByDescending(x => x.Length).FirstOrDefault();
            if(!string.IsNullOrEmpty(rv)) return rv;
            return argName;
        }

        public override string ExitPointName
        {
            get
            {
                return OUTCOME_PATH;
            }
        }

        protected override AbstractDatabaseDefinition DatabaseObjectDefinition => Procedure;

        /// <summary>
        /// Builds one call parameter. The procedure key with the same name supplies the database
        /// type name, which the driver maps to a converter. Without a matching key or converter,
        /// the native type of the designer's data type is used. The quoting flag comes from the
        /// key, or false.
        /// </summary>
        private ProcedureParam GetParamByDataDescription(DataDescription param, object value)
        {
            // get type from Proc for db type name
            ProcedureParameterDefinition paramDefinition = Procedure.Keys.FirstOrDefault(k => k.Name == param.Name);
            // When no key shares the description's name, no converter is looked up and the
            // fallback below is used.
            var typeConverter = paramDefinition != null? DatabaseDriver.GetMappingConverter(paramDefinition.DBTypeName) : null;
            bool isQuoted = paramDefinition?.IsQuoted ?? false;

            if(typeConverter == null)
            { 
                // if it's not available use original from dialog
                return new ProcedureParam(param.Name, value, param.Type.GetNativeType())
                {
                    IsQuoted = isQuoted
                };
            }
            else
            {
                return new ProcedureParam(param.Name, value, typeConverter) 
                {
                    IsQuoted = isQuoted
                };
            }
        }
    }
}
