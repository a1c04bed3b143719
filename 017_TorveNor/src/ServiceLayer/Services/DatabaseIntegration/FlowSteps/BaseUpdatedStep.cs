/*
 * Base class for steps that run SQL statements returning no rows against one table. A subclass
 * supplies the statements and the name of its success outcome. Run executes the statements either
 * through the flow's transaction server or, when an agent id is present, through the query
 * service. It then sums the affected rows and picks an outcome from NoRowsAffectedOutcomePath. Any
 * exception becomes the error outcome, carrying the short message and the full exception text.
 * CheckList and FillListFieldValues help subclasses turn input objects into field values.
 */
using TorveNor.Data.ORMapper;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Flow;
using TorveNor.Design.Flow.Mapping;
using TorveNor.Design.Properties;
using TorveNor.Design.Properties.Attributes;
using TorveNor.ServiceLayer.Services.DatabaseIntegration.DefinitionServices;
using TorveNor.ServiceLayer.Services.DatabaseIntegration.IntegrationDefinitions;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Utilities.Data;
using TorveNor.Utilities.Profiler;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace TorveNor.ServiceLayer.Services.DatabaseIntegration.FlowSteps
{
    public abstract class BaseUpdatedStep : BaseTableStep<DatabaseTableDefinition>, ISyncStep
    {
        /// <summary>
        /// Defaults to Updated, so a run that affects zero rows still takes the normal outcome
        /// unless the designer changes this.
        /// </summary>
        [WritableValue]
        protected OutcomeSelections noRowsAffectedOutcomePath = OutcomeSelections.Updated;
        private const string NO_ROWS_AFFECTED_PATH = "No Rows Affected";

        protected abstract string GetOutcomePath();

        protected BaseUpdatedStep()
        {

        }

        protected BaseUpdatedStep(string tableDefinitionId) : base(tableDefinitionId)
        {

        }

        [PropertyClassification( 20, "Outcome Path if 0 Rows Updated", "Advanced")]
        public OutcomeSelections NoRowsAffectedOutcomePath
        {
            get
            {
                return noRowsAffectedOutcomePath;
            }
            set
            {
                noRowsAffectedOutcomePath = value;
            }
        }

        /// <summary>
        /// The extra "No Rows Affected" path is advertised only when that selection is chosen,
        /// matching the only case where Run returns it.
        /// </summary>
        public override OutcomeScenarioData[] OutcomeScenarios
        {
            get
            {
                List<OutcomeScenarioData> outcomes = new List<OutcomeScenarioData>(base.OutcomeScenarios);
                if (NoRowsAffectedOutcomePath == OutcomeSelections.NoRowsAffected)
                    outcomes.Add(new OutcomeScenarioData(BaseUpdatedStep.NO_ROWS_AFFECTED_PATH));
                return outcomes.ToArray();
            }
        }

        public virtual ResultData Run(StepStartData data)
        {
            try
            {
                NoReturnSqlStatement[] statements = GetUpdatedStatements(data);
                // The total is summed over all statements, so it is zero only if every statement
                // affected nothing; for example, results of 0 and 3 give 3 and the normal outcome.
                long rowsAffected = RunQuery(data, statements);
                if (rowsAffected == 0)
                {
                    // The thrown exception is caught below, so Failed surfaces as the error
                    // outcome with message "0 rows updated".
                    if (NoRowsAffectedOutcomePath == OutcomeSelections.Failed)
                        throw new LoggedException("0 rows updated");
                    else if (NoRowsAffectedOutcomePath == OutcomeSelections.NoRowsAffected)
                        return new ResultData(NO_ROWS_AFFECTED_PATH);
                }
                // Reached when rows were affected or when the selection is Updated.
                return new ResultData(GetOutcomePath());

            }
            catch (Exception ex)
            {
                // Every exception, including those thrown above, is turned into the error outcome
                // instead of propagating.
                Dictionary<string, object> data1 = new Dictionary<string, object>() { { BaseDatabaseStep.ERROR_MESSAGE_VAR_NAME, ex.Message } };
                data1.Add(BaseDatabaseStep.ERROR_MESSAGE_FULL_VAR_NAME, ex.ToString());
                return new ResultData(BaseDatabaseStep.ERROR_PATH, data1);
            }
        }

        protected abstract NoReturnSqlStatement[] GetUpdatedStatements(StepStartData data);

        /// <summary>
        /// A value that is already an IList is returned as is. Otherwise a new instance is created
        /// from DynamicTableType and used if it is a list, so a non-list input is replaced rather
        /// than converted.
        /// </summary>
        protected IList CheckList(object Value)
        {
            IList valueList = Value as IList;
            if (valueList == null)
            {
                valueList = DataUtilities.CreateInstance(this.DynamicTableType, true) as IList;
            }

            if (valueList == null)
                throw new InvalidOperationException("Value could not be converted to a list.");

            return valueList;
        }

        /// <summary>
        /// Choices for NoRowsAffectedOutcomePath; Updated is 0 and is also the field's default.
        /// </summary>
        public enum OutcomeSelections
        {
            Updated = 0,
            NoRowsAffected = 1,
            Failed = 2
        }

        /// <summary>
        /// Appends one FieldSetValue per table field, in table.Fields order, reading each value
        /// from the object through the type-to-database field mapping. The identity column is left
        /// out when the driver supports identity columns, and key fields are left out when
        /// skipKeyFields is set.
        /// </summary>
        protected void FillListFieldValues(object value, List<FieldSetValue> values, DatabaseTableDefinition table, bool skipKeyFields)
        {
            Dictionary<string, string> propertyToRowMapping = DatabaseDefinitionsHelper.GetTypeToDatabaseFieldMappingDictionary(value.GetType());

            foreach (ParameterDefinition field in table.Fields)
            {

                // When the driver has no identity column support, the identity column is written
                // like any other field.
                if (!DatabaseDriver.DoesSupportIdentityColumn || field.Name != this.TableDefinition.IdentityColumn)
                {

                    if (skipKeyFields && GetAllKeys().FirstOrDefault(x => x.Name == field.Name) != null)
                        continue;

                    string fieldName = field.Name;
                    // The mapping turns a database field name into the property name to read;
                    // without an entry, the field name itself is used as the property name.
                    if (propertyToRowMapping.ContainsKey(fieldName))
                        fieldName = propertyToRowMapping[fieldName];

                    object fieldValue = DataUtilities.GetValue(value, fieldName, false, true);
                    IORMFieldConverter converter = DatabaseDriver.GetMappingConverter(field.DBTypeName);
                    // Null values skip the converter check but are still added, so the field is
                    // set to null.
                    if(fieldValue != null)
                    {
                        DatabaseDefinitionsHelper.CheckPropertyValue(fieldValue, converter, field.Name, this.DatabaseDriver);
                    }

                    values.Add(new FieldSetValue(field.Name, fieldValue, converter) { IsQuoted = field.IsQuoted });
                }
            }

        }

        private long RunQuery(StepStartData data, NoReturnSqlStatement[] statements)
        {
            long rowsAffected = 0;
            // If there is an agentId, then we're running in agent mode.  Send the queries directly to the agent.
            string agentId = GetAgentId(data);
            // Without an agent, statements run on the server of the flow's transaction data, which
            // must be present.
            if (String.IsNullOrEmpty(agentId))
            {
                ITransactionData transactionData = GetTransactionData(data);
                if (transactionData == null)
                    throw new LoggedException("Transaction Data is not defined");
                IDatabaseServer server = transactionData.GetDatabaseServer();



                foreach (NoReturnSqlStatement statement in statements)
                {

                    // Each statement is profiled under its SQL text as rendered by this step's
                    // driver.
                    using (ProfileObject o = ProfilerService.StartProfile(ProfilerType.Database, statement.GetSql(this.DatabaseDriver)))
                    {

                        rowsAffected += server.RunUpdateQuery(statement);

                    }

                }
            }
            else
            {
                // The agent path sends each statement through the query service with the
                // connection string, agent id and entity id; no TransactionData is involved.
                TorveNor.ServiceLayer.Services.DatabaseIntegration.DefinitionServices.IQueryDefinitionService queryService = TorveNor.ServiceLayer.Services.DatabaseIntegration.DefinitionServices.QueryDefinitionService.DirectInstance;
                string connectionString = GetConnectionString(data);
                foreach (NoReturnSqlStatement statement in statements)
                {

                    using (ProfileObject o = ProfilerService.StartProfile(ProfilerType.Database, statement.GetSql(this.DatabaseDriver)))
                    {

                        rowsAffected += queryService.RunNoReturnSqlStatementSync(UserContextHolder.GetCurrent(), this.CurrentDatabaseData.DBType, connectionString, statement, agentId, this.CurrentDatabaseData.EntityId);

                    }

                }
            }

            return rowsAffected;
        }
    }
}
