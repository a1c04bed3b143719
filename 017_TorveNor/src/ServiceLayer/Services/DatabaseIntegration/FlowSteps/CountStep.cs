/*
 * Generic flow step that counts the rows of a table or view definition and outputs the total as an
 * int named "Count". It builds a bare select on the definition's table and hands it to the base
 * class's RunQueryForCount.
 */
using TorveNor.Data.ORMapper;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Flow;
using TorveNor.Design.Flow.Mapping;
using System;
using System.Collections.Generic;
using System.Linq;

namespace TorveNor.ServiceLayer.Services.DatabaseIntegration.FlowSteps
{
    [Writable]
    public class CountStep<T> : BaseTableStep<T> where T : BaseDatabaseTableDefinition
    {
        private const string OUTCOME_PATH = "Done";
        private const string MESSAGES_COUNT_VAR_NAME = "Count";

        public CountStep() : base() { }

        public CountStep(string tableDefinitionId)
            : base(tableDefinitionId) { }

        /// <summary>
        /// With no definition loaded the name is "Count of " followed by nothing.
        /// </summary>
        public override string StepName => string.Format("Count of {0}", (TableDefinition != null ? TableDefinition.EntityName : string.Empty));

        public ResultData Run(StepStartData data)
        {
            try
            {
                // No fields are added, so the select names only the table and schema. A null
                // TableDefinition throws here and is caught below.
                var from = new SimpleSelectStatement(TableDefinition.TableName, TableDefinition.SchemaName) { IsTableNameQuoted = TableDefinition.IsTableNameQuoted };
                var count = RunQueryForCount(data, from);

                Dictionary<string, object> outcomeData = new Dictionary<string, object>();
                // The conversion to int can overflow on very large tables, and the error path
                // catches that too.
                outcomeData.Add(MESSAGES_COUNT_VAR_NAME, Convert.ToInt32(count));

                return new ResultData(OUTCOME_PATH, outcomeData);
            }
            catch (Exception e)
            {
                var errorData = new Dictionary<string, object>();
                errorData.Add(ERROR_MESSAGE_VAR_NAME, e.Message);
                errorData.Add(ERROR_MESSAGE_FULL_VAR_NAME, e.ToString());

                return new ResultData(ERROR_PATH, errorData);
            }
        }

        public override OutcomeScenarioData[] OutcomeScenarios
        {
            get
            {
                // The Done path declared here lists the "Count" value that Run returns, with its
                // int type.
                List<OutcomeScenarioData> paths = new List<OutcomeScenarioData>(base.OutcomeScenarios);

                paths.Add(new OutcomeScenarioData(OUTCOME_PATH, new DataDescription[] {
                    new DataDescription(typeof(int), MESSAGES_COUNT_VAR_NAME)
                }));

                return paths.ToArray();
            }
        }
    }
}
