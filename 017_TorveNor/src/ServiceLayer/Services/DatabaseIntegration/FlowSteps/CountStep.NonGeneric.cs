/*
 * Flow step that counts all rows of its table and returns the count as an int named "Count" on the
 * "Done" outcome. Run builds an unfiltered select for the table and schema and hands it to
 * QueryDefinitionService's count call. It uses the same connection-string and agent-id choices as
 * the other table steps, and it turns any exception into the error outcome with its message.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TorveNor.Data.DataTypes;
using TorveNor.Data.ORMapper;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Flow;
using TorveNor.Design.Flow.Mapping;
using TorveNor.ServiceLayer.Services.DatabaseIntegration.DefinitionServices;
using TorveNor.ServiceLayer.Services.DatabaseIntegration.IntegrationDefinitions;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Utilities.validation.Rules;

namespace TorveNor.ServiceLayer.Services.DatabaseIntegration.FlowSteps
{
    [Writable]
    public class CountStep : BaseTableStep, ISyncStep, IDataConsumer
    {
        private const string OUTCOME_PATH = "Done";
        private const string MESSAGES_COUNT_VAR_NAME = "Count";

        public CountStep()
        {
        }

        public CountStep(string tableDefinitionId) : base(tableDefinitionId)
        {   
        }

        public ResultData Run(StepStartData data)
        {
            try
            {
                // No where sets are added, so the count covers the whole table.
                SimpleSelectStatement statement = new SimpleSelectStatement(TableDefinition.TableName, TableDefinition.SchemaName);
                long queryResult = DefinitionServices.QueryDefinitionService.Instance.RunReturnCountSQLStatementSync(UserContextHolder.GetCurrent(), this.CurrentDatabaseData.DBType, UseCustomConnectionString ? (string)data.Data[CONNECTION_STRING]: this.CurrentDatabaseData.ConnectionString, statement,
                    (GetAgentIdAtRuntime ? GetAgentId(data) : AgentID), this.CurrentDatabaseData.EntityId);

                Dictionary<string, object> resultObject = new Dictionary<string, object>();
                // A count above int.MaxValue makes Convert.ToInt32 throw, and the catch below
                // reports that as the error outcome.
                resultObject.Add(MESSAGES_COUNT_VAR_NAME, Convert.ToInt32(queryResult));

                return new ResultData(OUTCOME_PATH, resultObject);

            }
            catch (Exception e)
            {
                Dictionary<string, object> messageFromSql = new Dictionary<string, object>();
                messageFromSql.Add(ERROR_MESSAGE_VAR_NAME, e.Message);
                return new ResultData(ERROR_PATH, messageFromSql);
            }
        }

        public override OutcomeScenarioData[] OutcomeScenarios
        {
            get
            {
                // Unlike the result steps, the "Done" outcome is always declared, appended after
                // the base outcomes.
                return new List<OutcomeScenarioData>(base.OutcomeScenarios)
                {
                     new OutcomeScenarioData(OUTCOME_PATH, new DataDescription[] { new DataDescription(typeof(int), MESSAGES_COUNT_VAR_NAME) })
                }.ToArray();
            }
        }

        public override string StepName
        {
            get
            {
				// With no resolved table the name reads "Count of " with nothing after it.
				return string.Format("Count of {0}", (TableDefinition != null ? TableDefinition.EntityName : string.Empty));
            }
        }
    }
}
