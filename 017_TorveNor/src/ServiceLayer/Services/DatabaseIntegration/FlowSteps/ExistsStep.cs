/*
 * Checks whether a row exists in the step's table whose configured key fields equal the values
 * supplied to the step at run time. Run builds a select on the table with one equality condition
 * per key, joined by AND, and runs it as a synchronous count query. It returns the boolean
 * "DoesExist" under the "Done" outcome, or the exception message under the error path. The key
 * list lives in a writable field and is read through KeyNeededAsStepInput by both InputData and
 * Run, so every key shown as an input is one that Run reads from the step data.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TorveNor;
using TorveNor.Data.ORMapper;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Flow;
using TorveNor.Design.Flow.Mapping;
using TorveNor.ServiceLayer.Services.DatabaseIntegration.DefinitionServices;
using TorveNor.ServiceLayer.Services.DatabaseIntegration.IntegrationDefinitions;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Utilities;

namespace TorveNor.ServiceLayer.Services.DatabaseIntegration.FlowSteps
{
    [Writable]
    public class ExistsStep<T> : BaseTableStep<T>, ISyncStep
        where T : BaseDatabaseTableDefinition
    {
        private const string OUTCOME_PATH = "Done";
        private const string MESSAGES_ISEXIST_VAR_NAME = "DoesExist";

        /// <summary>
        /// Persisted key selection; an empty array means no keys have been chosen yet.
        /// </summary>
        [WritableValue]
        private DataDescription[] keyNeededAsStepInput = new DataDescription[]{};

        /// <summary>
        /// On first read of an empty selection, the array is filled with all of the table's keys
        /// and kept in the field, so an unconfigured step filters on every key.
        /// </summary>
        private DataDescription[] KeyNeededAsStepInput
        {
            get
            {
                if (ArrayUtilities.IsEmpty(keyNeededAsStepInput))
                    keyNeededAsStepInput = GetAllKeys();

                return keyNeededAsStepInput;
            }

            set { keyNeededAsStepInput = value; }
        }

        public ExistsStep()
        {
        }

        public ExistsStep(string tableDefinitionId) : base(tableDefinitionId)
        {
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
                // No field list is added, because only the row count matters here.
                SimpleSelectStatement simpleSelectStatement = new SimpleSelectStatement(this.TableDefinition.TableName, this.TableDefinition.SchemaName);
                AndWhereSet andWhereSet = new AndWhereSet();
                ParameterDefinition[] parameterDefArray = this.GetFieldKeys();
                foreach (DataDescription keyDescription in this.KeyNeededAsStepInput)
                {
                    var keyName = keyDescription;
                    // First throws when no field key matches the name; the catch below turns that
                    // into the error outcome.
                    ParameterDefinition parameterDefinition = ((IEnumerable<ParameterDefinition>)parameterDefArray).First<ParameterDefinition>((Func<ParameterDefinition, bool>)(f => f.Name == keyName.Name));
                    IORMFieldConverter mappingConverter = DatabaseDriver.GetMappingConverter(parameterDefinition.DBTypeName);
                    // Each key compares equal to the value the flow supplied under that key's own
                    // name, converted by the converter for the field's database type.
                    andWhereSet.WhereConditions.Add((WhereCondition)new FieldWhereCondition(keyName.Name, QueryMatchType.Equals, data.Data[keyName.Name])
                    {
                        FieldConverter = mappingConverter
                    });
                }

                // All key conditions go into one AND set, so a row must match every key to be
                // counted.
                simpleSelectStatement.WhereSets.Add((AbstractWhereSet)andWhereSet);
                // The connection string comes from the step data under CONNECTION_STRING when a
                // custom connection is used, or otherwise from the current database. The agent id
                // is likewise read from the step data or taken from configuration.
                var count = QueryDefinitionService.Instance.RunReturnCountSQLStatementSync(UserContextHolder.GetCurrent(), CurrentDatabaseData.DBType, this.UseCustomConnectionString ? (string)data.Data[CONNECTION_STRING] : CurrentDatabaseData.ConnectionString, simpleSelectStatement, this.GetAgentIdAtRuntime ? this.GetAgentId(data) : this.AgentID, CurrentDatabaseData.EntityId);

                var outputData = new Dictionary<string, object>();
                // Example: a count of 0 gives false; a count of 1 or 3 gives true.
                var isExist = count > 0;
                outputData.Add(MESSAGES_ISEXIST_VAR_NAME, isExist);

                return new ResultData(OUTCOME_PATH, outputData);
            }
            catch (Exception ex)
            {
                var errorData = new Dictionary<string, object>();
                errorData.Add(ERROR_MESSAGE_VAR_NAME, ex.Message);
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
                // The base outcomes are kept first, and "Done" is appended with a boolean named to
                // match the key Run writes.
                var retVal = new List<OutcomeScenarioData>(base.OutcomeScenarios);
                retVal.Add(new OutcomeScenarioData(OUTCOME_PATH, new DataDescription(typeof(bool), MESSAGES_ISEXIST_VAR_NAME)));
                return retVal.ToArray();
            }
        }

        /// <summary>
        ///  Gets the input data that is needed for this step.
        /// </summary>
        /// <value>The input data.</value>
        public override DataDescription[] InputData
        {
            get
            {
                // The base inputs come first, followed by one input per selected key, with the
                // same names Run reads from the step data.
                var inputData = new List<DataDescription>(base.InputData);
                inputData.AddRange(this.KeyNeededAsStepInput);

                return inputData.ToArray();
            }
        }

        /// <summary>
        ///  A particular step has a name defined for display purposes.
        /// </summary>
        /// <value>The name of the step.</value>
        public override string StepName
        {
            get
            {
                // With no table definition the name is just "Does exist in ".
                return String.Format("Does exist in {0}", this.TableDefinition != null ? TableDefinition.EntityName : string.Empty);
            }
        }
    }
}
