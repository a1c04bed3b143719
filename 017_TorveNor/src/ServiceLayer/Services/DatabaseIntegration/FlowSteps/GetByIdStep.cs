/*
 * Looks up one row of the step's table by its key fields and returns it as a dynamic object in a
 * named output variable. Run builds a select of all fields with an AND of equality conditions, one
 * per selected key, and runs it synchronously. On no rows it returns "Done" with a null output;
 * otherwise it wraps the first row in a DynamicObject of the step's table type. OutcomeScenarios
 * declares that output with the same type and OutputVariableName, so the declared name and the
 * written name always match. Failures return the exception message on the error path.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TorveNor;
using TorveNor.Data.DataTypes;
using TorveNor.Data.ORMapper;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Flow;
using TorveNor.Design.Flow.Mapping;
using TorveNor.ServiceLayer.Services.ContextData;
using TorveNor.ServiceLayer.Services.DatabaseIntegration.DefinitionServices;
using TorveNor.ServiceLayer.Services.DatabaseIntegration.IntegrationDefinitions;
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Utilities;
using TorveNor.Utilities.validation.Rules;

namespace TorveNor.ServiceLayer.Services.DatabaseIntegration.FlowSteps
{
    [Writable]
    internal class GetByIdStep<T> : BaseTableStep<T>, ISyncStep
        where T : BaseDatabaseTableDefinition
    {
        private const string OUTCOME_PATH = "Done"; 

        #region Properties
        /// <summary>
        /// Persisted key selection; empty means every key is used, as filled in by
        /// KeyNeededAsStepInput.
        /// </summary>
        [WritableValue]
        private DataDescription[] keyNeededAsStepInput = new DataDescription[] { };

        /// <summary>
        /// Name of the output variable, which is null after the parameterless constructor.
        /// </summary>
        [WritableValue]
        private String outputVariableName;

        private DataDescription[] KeyNeededAsStepInput
        {
            get
            {
                // On first read of an empty selection, the array is replaced by all keys and
                // stored, so later reads and InputData see the same list.
                if (ArrayUtilities.IsEmpty(keyNeededAsStepInput))
                    keyNeededAsStepInput = GetAllKeys();

                return keyNeededAsStepInput;
            }

            set { keyNeededAsStepInput = value; }
        }
        #endregion
        public GetByIdStep()
        {
        }

        public GetByIdStep(string tableDefinitionId) : base(tableDefinitionId)
        {
            // Example: an entity named "Customer" gives the default output name "Customer_Result".
            outputVariableName = TableDefinition != null ? TableDefinition.EntityName + "_Result" : string.Empty;
        }
        #region FlowEntity Members

        /// <summary>
        ///  A flowstep can run.
        /// </summary>
        /// <param name="data">The step start data.</param>
        /// <returns>The result from running this step.</returns>
        public ResultData Run(StepStartData data)
        {
            try
            {
                var selectStatement = new SimpleSelectStatement(TableDefinition.TableName, TableDefinition.SchemaName);
                selectStatement.Fields.AddRange(this.TableDefinition.Fields.Select(f => f.Name));

                var andWhereSet = new AndWhereSet();
                ParameterDefinition[] parameterDefArray = this.GetFieldKeys();
                foreach (DataDescription keyDescription in this.KeyNeededAsStepInput)
                {
                    var keyName = keyDescription;
                    // First throws when no field key has this name, which leads to the error
                    // outcome below.
                    ParameterDefinition parameterDefinition = ((IEnumerable<ParameterDefinition>)parameterDefArray).First<ParameterDefinition>((Func<ParameterDefinition, bool>)(f => f.Name == keyName.Name));
                    IORMFieldConverter mappingConverter = DatabaseDriver.GetMappingConverter(parameterDefinition.DBTypeName);
                    // Each condition compares the key field for equality with the value supplied
                    // under the same name, using the converter for the field's database type.
                    andWhereSet.WhereConditions.Add((WhereCondition)new FieldWhereCondition(keyName.Name, QueryMatchType.Equals, data.Data[keyName.Name])
                    {
                        FieldConverter = mappingConverter
                    });
                }

                selectStatement.WhereSets.Add((AbstractWhereSet)andWhereSet);
                // The connection string and agent id are chosen the same way as in the other table
                // steps: from the step data when configured so, or else from the current database
                // or the configured agent id.
                QueryPreview queryPreview = QueryDefinitionService.Instance.RunReturnSetSQLStatementSync(UserContextHolder.GetCurrent(), CurrentDatabaseData.DBType, this.UseCustomConnectionString ? (string)data.Data[CONNECTION_STRING] : CurrentDatabaseData.ConnectionString, (ReturnSetSQLStatement)selectStatement, this.GetAgentIdAtRuntime ? this.GetAgentId(data) : this.AgentID, CurrentDatabaseData.EntityId);
                
                // A missing preview and an empty result both count as not found. They still take
                // "Done", with the output explicitly set to null.
                if (queryPreview == null || queryPreview.Rows.Length == 0)
                {
                    var results = new ResultData(OUTCOME_PATH);
                    results[OutputVariableName] = null;
                    return results;
                }
                // The cast requires DynamicTableType to be a DecisionsDefinedType; any other type
                // throws and ends on the error path.
                TorveNor.Design.Flow.Mapping.DecisionsDefinedType tableType = (TorveNor.Design.Flow.Mapping.DecisionsDefinedType)DynamicTableType;
                var dynamicObject = new global::TorveNor.Design.Flow.Mapping.DynamicObject(tableType);
                var tableId = tableType.DefinitionId;
                // Only the first row is used; further rows that match the same key values are
                // ignored.
                var rowData = queryPreview.Rows[0].Data;

                // The row data is passed to UpdateRowDataPair with the table type's definition id
                // before it is attached to the object.
                UpdateRowDataPair(rowData, tableId);
                dynamicObject.Data = rowData;
                var output = new ResultData(OUTCOME_PATH);
                output[OutputVariableName] = dynamicObject;
                return output;
            }
            catch (Exception ex)
            {
                // Only the exception message is returned to the flow.
                var errorData = new Dictionary<string, object>
                                {
                                    {
                                        ERROR_MESSAGE_VAR_NAME, ex.Message
                                    }
                                };
                return new ResultData(ERROR_PATH, errorData);
            }
        }
        #endregion
        /// <summary>
        ///  A flowstep can return a list of outcome scenarios, which are available when this step is being used.
        /// </summary>
        /// <returns>An array of OutcomeScenarioData.</returns>
        public override OutcomeScenarioData[] OutcomeScenarios
        {
            get
            {
                var retVal = new List<OutcomeScenarioData>(base.OutcomeScenarios);
                // The output is declared under the current OutputVariableName, so renaming the
                // variable changes both this declaration and the key Run writes.
                retVal.Add(new OutcomeScenarioData(OUTCOME_PATH, new DataDescription(DynamicTableType, OutputVariableName)));
                return retVal.ToArray();
            }
        }

        #region Step Editing Configuration
        /// <summary>
        /// Gets the input data that is needed for this step.
        /// </summary>
        /// <value>The input data.</value>
        public override DataDescription[] InputData
        {
            get
            {
                // The base inputs come first, followed by one input per selected key, with the
                // names Run reads from the step data.
                var inputData = new List<DataDescription>(base.InputData);
                inputData.AddRange(this.KeyNeededAsStepInput);

                return inputData.ToArray();
            }
        }

        [EmptyStringRule]
        public string OutputVariableName
        {
            get { return outputVariableName; }
            set { outputVariableName = value; }
        }

        /// <summary>
        ///  A particular step has a name defined for display purposes.
        /// </summary>
        /// <value>The name of the step.</value>
        public override string StepName
        {
            get
            {
                // With no table definition the name is "Get by Id from " followed by nothing.
                return String.Format("Get by Id from {0}", TableDefinition != null ? TableDefinition.EntityName : string.Empty);
            }
        }
        #endregion
    }
}
