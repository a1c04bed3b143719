/*
 * Builds and runs a flow step that calls a stored procedure from configuration without reading a
 * result set. ProcStepBuilder loads the procedure definition by id, picks this step or
 * ExecuteWithReturnProcStep from its ReturnsData flag, and turns the definition's parameters into
 * DataDescription arrays for one direction. ExecuteWithoutReturnProcStep loads the definition
 * lazily and caches the input and output descriptions, which then feed InputData, OutcomeScenarios
 * and Run. Run builds ProcedureParam values from the flow data and marks each one Input, Output or
 * InputOutput. It then lets the driver adjust the list, executes it, and returns output values on
 * the "Exec" path or error details on the error path.
 */
using System;
using System.Linq;
using System.Collections.Generic;

using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Flow;
using TorveNor.Design.Flow.Mapping;
using TorveNor.Data.ORMapper;
using TorveNor.Data.ORMapper.DatabaseDrivers;
using TorveNor.Design.Properties;
using TorveNor.Design.Properties.Attributes;
using TorveNor.ServiceLayer.Services.DatabaseIntegration.FlowSteps;
using TorveNor.ServiceLayer.Services.DatabaseIntegration.DefinitionServices;
using TorveNor.ServiceLayer.Services.DatabaseIntegration.IntegrationDefinitions;
using TorveNor.Utilities;
using System.Data;

namespace TorveNor.ServiceLayer.Services.DatabaseIntegration.FlowSteps
{
    public class ProcStepBuilder
    {
        /// <summary>
        /// Fails on a null id or an unknown definition, so callers always get a step whose
        /// definition existed when it was built.
        /// </summary>
        public static BaseDatabaseStep GetProcStep(string procedureId)
        {
            if (procedureId == null)
                throw new ArgumentNullException("procedureId");

            DatabaseStoredProcedureDefinition procedure = new ORM<DatabaseStoredProcedureDefinition>().Fetch(procedureId);
            if (procedure == null)
                throw new LoggedException(string.Format("ProcedureDefinition is not found with id = {0}", procedureId));

            if (!procedure.ReturnsData)
                return new ExecuteWithoutReturnProcStep(procedureId);
            return new ExecuteWithReturnProcStep(procedureId);

        }

        /// <summary>
        /// Keeps parameters whose direction equals paramDirection or is InputOutput, so an
        /// InputOutput parameter shows up in both the input and the output list. A null procedure
        /// gives an empty array.
        /// </summary>
        internal static DataDescription[] GetParametersForProcedure(DatabaseStoredProcedureDefinition procedure, IORMDatabaseInterface databaseDriver, ParameterDirection paramDirection)
        {
            List<DataDescription> dataDescriptions = new List<DataDescription>();
            if (procedure != null)
            {
                foreach (ProcedureParameterDefinition parameter in procedure.Keys)
                {
                    if (parameter.Direction == paramDirection || parameter.Direction ==ParameterDirection.InputOutput)
                    {
                        bool isList = false;
                        Type type = databaseDriver.ConvertDBTypeToNetType(parameter.DBTypeName);

                        // A byte[] type is described as a list whose element type is byte rather
                        // than as a single value.
                        if (type == typeof(byte[]))
                        {
                            type = typeof(byte);
                            isList = true;
                        }

                        DataDescription dataDescription = new DataDescription(new QuameVex(type), parameter.Name, isList);
                        dataDescriptions.Add(dataDescription);
                    }
                }
            }
            return dataDescriptions.ToArray();
        }
    }

    /// <summary>
    /// Only procedureId and the two description arrays are marked for persistence; the loaded
    /// definition and both fetch flags are rebuilt in each instance.
    /// </summary>
    [Writable]
    public class ExecuteWithoutReturnProcStep : BaseDatabaseStep, ISyncStep
    {
        [WritableValue]
        protected string procedureId;
        protected const string OUTCOME_PATH = "Exec";
        private DatabaseStoredProcedureDefinition procedure;

        [WritableValue]
        private DataDescription[] inputParameters;
        /// <summary>
        /// Both flags start false, so the first read of InputParameters or OutputParameters in an
        /// instance always recomputes from the definition and replaces any stored array.
        /// </summary>
        private bool fetchInputParametersAfterRead = false;

        [WritableValue]
        protected DataDescription[] outputParameters;
        private bool fetchOutputParametersAfterRead = false;

        public ExecuteWithoutReturnProcStep() { }

        public ExecuteWithoutReturnProcStep(string procedureId)
        {
            this.procedureId = procedureId;
        }

        /// <summary>
        /// Reads the cached field rather than Procedure, so it shows the not-found text until
        /// something has loaded the definition through Procedure. The setter discards any value.
        /// </summary>
        [ReadonlyEditor]
        [PropertyClassification(0, "Procedure Name", new string[] { "Database Information" })]
        public string TableName
        {
            get { return procedure == null ? "Procedure not Found" : procedure.EntityName; }
            set { }
        }

        [ReadonlyEditor]
        [PropertyClassification(1, "Connection Name", new string[] { "Database Information" })]
        public string DBConnectionName
        {
            get { return procedure == null ? "DB Connection not Found" : procedure.DatabaseName; }
            set { }
        }

        /// <summary>
        /// Gives null for an empty id. A Fetch that returns null is not cached, because ?? tries
        /// again on the next read.
        /// </summary>
        protected DatabaseStoredProcedureDefinition Procedure
        {
            get
            {
                if (string.IsNullOrEmpty(this.procedureId))
                    return null;
                return this.procedure ?? (this.procedure = new ORM<DatabaseStoredProcedureDefinition>().Fetch(this.procedureId));
            }
        }

        private DataDescription[] InputParameters
        {
            get
            {
                // Recomputes on the first read and whenever the cached array is empty. A procedure
                // with no matching parameters is therefore queried again on every access.
                if (ArrayUtilities.IsEmpty(inputParameters) || !fetchInputParametersAfterRead)
                {
                    fetchInputParametersAfterRead = true;
                    inputParameters = ProcStepBuilder.GetParametersForProcedure(Procedure, this.DatabaseDriver, ParameterDirection.Input);
                }
                return inputParameters;
            }
            set { inputParameters = value; }
        }

        private DataDescription[] OutputParameters
        {
            get
            {
                if (ArrayUtilities.IsEmpty(outputParameters) || !fetchOutputParametersAfterRead)
                {
                    fetchOutputParametersAfterRead = true;
                    outputParameters = ProcStepBuilder.GetParametersForProcedure(Procedure, this.DatabaseDriver, ParameterDirection.Output);
                }
                return outputParameters;
            }
            set { outputParameters = value; }
        }

        public override string StepName 
        { 
            get
            {
                return "Exec without return " + (Procedure == null ? string.Empty : Procedure.EntityName);
            } 
        }

        /// <summary>
        /// Needs a loaded definition, because GetParamByDataDescription dereferences Procedure. The
        /// check below turns a missing one into an error outcome.
        /// </summary>
        public ResultData Run(StepStartData data)
        {
            try
            {
                if (this.Procedure == null)
                    throw new LoggedException("Procedure Definition Not Found: " + this.procedureId);
                List<ProcedureParam> procedureParams = new List<ProcedureParam>();

                foreach (DataDescription dataDescription in this.InputParameters)
                {
                    // Input values are read straight from the flow data by name. Output values
                    // below fall back to null when the name is absent.
                    ProcedureParam procedureParam = this.GetParamByDataDescription(dataDescription, data.Data[dataDescription.Name]);
                    DatabaseDefinitionsHelper.CheckPropertyValue(data.Data[dataDescription.Name], procedureParam.TypeConverter, dataDescription.Name, this.DatabaseDriver);
                    procedureParams.Add(procedureParam);
                }

                foreach (DataDescription param in this.OutputParameters)
                {
                    // An output parameter that is also an input was already added by the loop
                    // above. Skipping it here keeps each InputOutput parameter in the list once.
                    if (InputParameters.Count(pr => param.Name == pr.Name) == 0)
                    {
                        ProcedureParam procedureParam = this.GetParamByDataDescription(param, data.Data.ContainsKey(param.Name) ? data.Data[param.Name] : null);
                        procedureParams.Add(procedureParam);
                    }
                }

                // Check if is in only input, only output or both
                foreach (ProcedureParam param in procedureParams)
                {
                    // Input and Output
                    if (InputParameters.Count(pr => param.Name == pr.Name) != 0 && OutputParameters.Count(pr => param.Name == pr.Name) != 0)
                        param.Direction = ParameterDirection.InputOutput;
                    // Only output
                    else if (InputParameters.Count(pr => param.Name == pr.Name) == 0 && OutputParameters.Count(pr => param.Name == pr.Name) != 0)
                        param.Direction = ParameterDirection.Output;
                    // Only input - default
                    else
                        param.Direction = ParameterDirection.Input;
                }
                // Names are captured before the driver rewrites the list, so MapPName can map the
                // names that come back onto these flow names.
                List<string> pNames = procedureParams.Select(x => x.Name).ToList();
                procedureParams = DatabaseDriver.ModifyParamsForStoredProc(procedureParams);
                var ormStoredProcedure = new ExecuteStoredProcedureNoReturn(
                    this.Procedure.StoredProcName, this.Procedure.SchemaName, procedureParams.ToArray()) { IsQuoted = Procedure.IsProcedureNameQuoted };

                // A timeout is set only when SpecifyQueryTimeout is on and QueryTimeout has a
                // value; otherwise the command keeps its default.
                if (SpecifyQueryTimeout)
                {
                    int? queryTimeout = QueryTimeout;
                    if (queryTimeout.HasValue)
                    {
                        ormStoredProcedure.CommandTimeout = QueryTimeout;
                    }
                }

                RunCommand(data, ormStoredProcedure);

                // With no output parameters the step returns the bare "Exec" path and no data.
                if (OutputParameters == null || OutputParameters.Length == 0)
                    return new ResultData(OUTCOME_PATH);

                Dictionary<string, object> varOutputs = new Dictionary<string, object>();

                // Values are read from the parameters after execution. If two of them map to the
                // same name, Dictionary.Add throws and the catch below returns the error path.
                foreach (var param in procedureParams.Where(pr => pr.Direction == ParameterDirection.InputOutput || pr.Direction == ParameterDirection.Output))
                {
                    varOutputs.Add(MapPName(pNames, param.Name), param.Value);
                }

                varOutputs = DatabaseDriver.ModifyOutputForStoredProc(varOutputs);

                return new ResultData(OUTCOME_PATH, varOutputs);
            }
            catch (Exception ex)
            {
                // Every exception, including a missing definition, becomes the error path carrying
                // the message and the full exception text instead of propagating.
                var currMembers = new Dictionary<string, object>() { { BaseDatabaseStep.ERROR_MESSAGE_VAR_NAME, ex.Message } };
                currMembers.Add(BaseDatabaseStep.ERROR_MESSAGE_FULL_VAR_NAME, ex.ToString());
                return new ResultData(BaseDatabaseStep.ERROR_PATH, currMembers);
            }
        }

        /// <summary>
        /// Returns argName unchanged when there are no captured names, when it is already one of
        /// them, or when no captured name is a suffix of it.
        /// </summary>
        private string MapPName(List<string> pNames, string argName)
        {
            if (pNames == null || pNames.Count == 0 || pNames.Contains(argName)) return argName;
            // The longest captured name that argName ends with wins. For example "@Total" maps to
            // "Total". With candidates "Id" and "UserId", "@UserId" maps to "UserId".
            string foundName = pNames.Where(x => argName.EndsWith(x)).OrderByDescending(x => x.Length).FirstOrDefault();
            if (!string.IsNullOrEmpty(foundName))
                return foundName;
            return argName;
        }

        /// <summary>
        /// Adds the "Exec" scenario to the base scenarios and attaches the output descriptions only
        /// when there are any, matching what Run returns on that path.
        /// </summary>
        public override OutcomeScenarioData[] OutcomeScenarios
        {
            get
            {
                List<OutcomeScenarioData> list = new List<OutcomeScenarioData>(base.OutcomeScenarios);

                if (OutputParameters == null || OutputParameters.Length == 0)
                    list.Add(new OutcomeScenarioData(OUTCOME_PATH));
                else
                    list.Add(new OutcomeScenarioData(OUTCOME_PATH, OutputParameters));

                return list.ToArray();
            }
        }
        /// <summary>
        /// The procedure's input descriptions are appended after the base step's inputs.
        /// </summary>
        public override DataDescription[] InputData
        {
            get
            {
                List<DataDescription> dataDescriptions = new List<DataDescription>(base.InputData);
                if (ArrayUtilities.IsNotEmpty(InputParameters))
                    dataDescriptions.AddRange(InputParameters);
                return dataDescriptions.ToArray();
            }
        }

        /// <summary>
        /// Adds an issue when the definition cannot be loaded, so a broken reference is reported at
        /// design time as well as failing Run.
        /// </summary>
        public override ValidationIssue[] GetValidationIssues()
        {
            List<ValidationIssue> baseIssues = new List<ValidationIssue>();
            baseIssues.AddRange(base.GetValidationIssues());
            if (this.Procedure == null)
                baseIssues.Add(
                    new ValidationIssue("The ProcedureDefinition " + this.procedureId + " does not exist in current configuration"));

            return baseIssues.ToArray();
        }

        protected override AbstractDatabaseDefinition DatabaseObjectDefinition
        {
            get { return Procedure; }
        }

        /// <summary>
        /// Looks up the definition parameter by name and uses the driver's converter for its
        /// database type. When there is no such parameter or no converter, it falls back to the
        /// description's native type, and IsQuoted stays false when the parameter is missing.
        /// </summary>
        protected ProcedureParam GetParamByDataDescription(DataDescription param, object value)
        {
            ProcedureParameterDefinition procedureParameterDefinition = Procedure.Keys.FirstOrDefault(k => k.Name == param.Name);

            IORMFieldConverter nativeType = procedureParameterDefinition != null
                ? this.DatabaseDriver.GetMappingConverter(procedureParameterDefinition.DBTypeName)
                : null;

            bool isQuoted = procedureParameterDefinition != null && procedureParameterDefinition.IsQuoted;

            if (nativeType == null)
            {
                return new ProcedureParam(param.Name, value, param.Type.GetNativeType()) { IsQuoted = isQuoted };
            }
            return new ProcedureParam(param.Name, value, nativeType) { IsQuoted = isQuoted };
        }
    }
}
