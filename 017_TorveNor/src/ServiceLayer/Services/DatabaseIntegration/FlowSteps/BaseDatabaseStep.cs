using System;
using System.Collections.Generic;
using System.Linq;
using TorveNor.Data.DataTypes;
using TorveNor.Data.ORMapper;
using TorveNor.Data.ORMapper.DatabaseDrivers;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Flow;
using TorveNor.Design.Flow.CoreSteps;
using TorveNor.Design.Flow.Mapping;
using TorveNor.Design.Properties;
using TorveNor.ServiceLayer.Services.ContextData;
using TorveNor.ServiceLayer.Services.DatabaseIntegration.DefinitionServices;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Utilities;

namespace TorveNor.ServiceLayer.Services.DatabaseIntegration.FlowSteps
{
    /// <summary>
    /// Base for flow steps that work on one database definition (table, view, procedure or
    /// query): the connection settings of its database, the driver, the connection string and
    /// agent overrides, the transaction input and the error outcome they all share.
    /// </summary>
    [Writable]
    public abstract class BaseDatabaseStep : BaseFlowAwareStep, IDataConsumer, IDefaultInputMappingStep, IValidationSource
    {
        public const string ERROR_PATH = "Failed";
        public const string ERROR_MESSAGE_VAR_NAME = "ErrorMessage";
        public const string ERROR_MESSAGE_FULL_VAR_NAME = "FullErrorMessage";

        protected const string CONNECTION_STRING = "Connection String";
        protected const string AGENTID_VAR_NAME = "AgentId";
        protected const string TRANSACTION_DATA = "Transaction";

        /// <summary>
        /// Category order of the property pages of the database steps.
        /// </summary>
        public enum CategoryName
        {
            StepInfo = 0,
            Advanced = 1,
            Enviroment = 2,
            Output = 3,
            CsvOutput = 4
        }

        [WritableValue]
        private bool useCustomConnectionString;

        [WritableValue]
        private bool getAgentIdAtRuntime;

        [WritableValue]
        private bool useTransactionData;

        [WritableValue]
        private bool specifyQueryTimeout;

        [WritableValue]
        private int? queryTimeout;

        private DatabaseData currentDatabaseData;
        private IORMDatabaseInterface driver;

        /// <summary>
        /// The definition the step works on; its database gives the connection settings.
        /// </summary>
        protected abstract AbstractDatabaseDefinition DatabaseObjectDefinition { get; }

        /// <summary>
        /// Connection settings of the definition's database, looked up once per step instance.
        /// Null while the definition cannot be loaded.
        /// </summary>
        protected virtual DatabaseData CurrentDatabaseData
        {
            get
            {
                if (currentDatabaseData == null && DatabaseObjectDefinition != null)
                {
                    currentDatabaseData = DatabaseObjectDefinition.GetDatabaseData();
                }
                return currentDatabaseData;
            }
        }

        /// <summary>
        /// Driver for the type of the current database, created once per step instance.
        /// </summary>
        protected IORMDatabaseInterface DatabaseDriver
        {
            get
            {
                if (driver == null && CurrentDatabaseData != null)
                {
                    driver = DatabaseDriversInfo.GetDriver(CurrentDatabaseData.DBType, CurrentDatabaseData.ConnectionString, CurrentDatabaseData.EntityId);
                }
                return driver;
            }
        }

        [PropertyClassification(new string[] { "Enviroment" }, "Override Connection String", 0)]
        public bool UseCustomConnectionString
        {
            get { return useCustomConnectionString; }
            set
            {
                useCustomConnectionString = value;
                OnPropertyChanged("UseCustomConnectionString");
                // The connection string input appears only when this is on.
                OnPropertyChanged("InputData");
            }
        }

        [PropertyClassification(new string[] { "Enviroment" }, "Get Agent Id At Runtime", 1)]
        public bool GetAgentIdAtRuntime
        {
            get { return getAgentIdAtRuntime; }
            set
            {
                getAgentIdAtRuntime = value;
                OnPropertyChanged("GetAgentIdAtRuntime");
                OnPropertyChanged("InputData");
            }
        }

        [PropertyClassification(new string[] { "Enviroment" }, "Use Transaction Data", 2)]
        public bool UseTransactionData
        {
            get { return useTransactionData; }
            set
            {
                useTransactionData = value;
                OnPropertyChanged("UseTransactionData");
                OnPropertyChanged("InputData");
            }
        }

        [PropertyClassification(new string[] { "Advanced" }, "Specify Timeout", 0)]
        public bool SpecifyQueryTimeout
        {
            get { return specifyQueryTimeout; }
            set
            {
                specifyQueryTimeout = value;
                OnPropertyChanged("SpecifyQueryTimeout");
            }
        }

        [PropertyClassification(new string[] { "Advanced" }, "Query Timeout", 1)]
        [PropertyHiddenByValue("SpecifyQueryTimeout", true, false)]
        public int? QueryTimeout
        {
            get { return queryTimeout; }
            set { queryTimeout = value; }
        }

        /// <summary>
        /// The agent of the current database connection; null when the database is reached
        /// directly.
        /// </summary>
        protected string AgentID
        {
            get { return CurrentDatabaseData == null ? null : CurrentDatabaseData.AgentId; }
        }

        /// <summary>
        /// The agent the statements go through: the AgentId input when it is taken at runtime,
        /// otherwise the agent of the database connection.
        /// </summary>
        protected string GetAgentId(StepStartData data)
        {
            if (GetAgentIdAtRuntime)
            {
                return data.Data.ContainsKey(AGENTID_VAR_NAME) ? data.Data[AGENTID_VAR_NAME] as string : null;
            }
            return AgentID;
        }

        /// <summary>
        /// The Connection String input when the connection is overridden, otherwise the
        /// connection string of the database.
        /// </summary>
        protected string GetConnectionString(StepStartData data)
        {
            if (UseCustomConnectionString)
            {
                return (string)data.Data[CONNECTION_STRING];
            }
            return CurrentDatabaseData.ConnectionString;
        }

        /// <summary>
        /// With transaction data the Transaction input is returned (null when it is not set);
        /// otherwise a connection of its own on the step's database.
        /// </summary>
        protected ITransactionData GetTransactionData(StepStartData data)
        {
            if (UseTransactionData)
            {
                return data.Data.ContainsKey(TRANSACTION_DATA) ? data.Data[TRANSACTION_DATA] as ITransactionData : null;
            }
            return new TransactionData(CurrentDatabaseData.DBType, GetConnectionString(data));
        }

        /// <summary>
        /// Runs a statement that returns no rows, through the agent when there is one, else on the
        /// transaction's server. Returns the affected row count.
        /// </summary>
        protected long RunCommand(StepStartData data, NoReturnSqlStatement statement)
        {
            string agentId = GetAgentId(data);
            if (String.IsNullOrEmpty(agentId))
            {
                ITransactionData transactionData = GetTransactionData(data);
                if (transactionData == null)
                    throw new LoggedException("Transaction Data is not defined");
                return transactionData.GetDatabaseServer().RunUpdateQuery(statement);
            }
            return QueryDefinitionService.DirectInstance.RunNoReturnSqlStatementSync(UserContextHolder.GetCurrent(), CurrentDatabaseData.DBType, GetConnectionString(data), statement, agentId, CurrentDatabaseData.EntityId);
        }

        /// <summary>
        /// Runs a statement that returns rows, the same way as RunCommand.
        /// </summary>
        protected QueryPreview RunQuery(StepStartData data, ReturnSetSQLStatement statement)
        {
            string agentId = GetAgentId(data);
            if (String.IsNullOrEmpty(agentId))
            {
                ITransactionData transactionData = GetTransactionData(data);
                if (transactionData == null)
                    throw new LoggedException("Transaction Data is not defined");
                return DatabaseDriversHelper.ConvertToQueryPreview(transactionData.GetDatabaseServer().RunQuery(statement));
            }
            return QueryDefinitionService.DirectInstance.RunReturnSetSQLStatementSync(UserContextHolder.GetCurrent(), CurrentDatabaseData.DBType, GetConnectionString(data), statement, agentId, CurrentDatabaseData.EntityId);
        }

        /// <summary>
        /// Runs a statement and returns the count of its rows, the same way as RunCommand.
        /// </summary>
        protected long RunQueryForCount(StepStartData data, ReturnSetSQLStatement statement)
        {
            string agentId = GetAgentId(data);
            if (String.IsNullOrEmpty(agentId))
            {
                ITransactionData transactionData = GetTransactionData(data);
                if (transactionData == null)
                    throw new LoggedException("Transaction Data is not defined");
                return transactionData.GetDatabaseServer().RunQueryForCount(statement);
            }
            return QueryDefinitionService.DirectInstance.RunReturnCountSQLStatementSync(UserContextHolder.GetCurrent(), CurrentDatabaseData.DBType, GetConnectionString(data), statement, agentId, CurrentDatabaseData.EntityId);
        }

        /// <summary>
        /// Renames the values of one row from database field names to the member names mapped on
        /// the type with the given full name; values with no mapping keep their name.
        /// </summary>
        public static void UpdateRowDataPair(DataPair[] rowData, string definitionId)
        {
            Type itemType = definitionId.FindTypeByFullName(true);
            if (itemType == null)
            {
                new Log(nameof(UpdateRowDataPair)).Warn("Type not found");
                return;
            }
            Dictionary<string, string> fieldToVariableMapping = DatabaseDefinitionsHelper.GetTypeToDatabaseFieldMappingDictionary(itemType);
            foreach (DataPair dataPair in rowData.Where(d => fieldToVariableMapping.ContainsKey(d.Name)))
            {
                dataPair.Name = fieldToVariableMapping[dataPair.Name];
            }
        }

        public virtual string StepName
        {
            get { return ToString(); }
        }

        /// <summary>
        /// The inputs the connection options add: the connection string, the agent id and the
        /// transaction.
        /// </summary>
        public virtual DataDescription[] InputData
        {
            get
            {
                List<DataDescription> inputs = new List<DataDescription>();
                if (UseCustomConnectionString)
                    inputs.Add(new DataDescription(typeof(string), CONNECTION_STRING));
                if (GetAgentIdAtRuntime)
                    inputs.Add(new DataDescription(typeof(string), AGENTID_VAR_NAME));
                if (UseTransactionData)
                    inputs.Add(new DataDescription(typeof(TransactionData), TRANSACTION_DATA));
                return inputs.ToArray();
            }
        }

        public virtual IInputMapping[] DefaultInputs
        {
            get { return new IInputMapping[] { }; }
        }

        /// <summary>
        /// Every database step can fail; the error path carries the message and the full
        /// exception text.
        /// </summary>
        public override OutcomeScenarioData[] OutcomeScenarios
        {
            get
            {
                return new OutcomeScenarioData[]
                {
                    new OutcomeScenarioData(ERROR_PATH, new DataDescription[]
                    {
                        new DataDescription(typeof(string), ERROR_MESSAGE_VAR_NAME),
                        new DataDescription(typeof(string), ERROR_MESSAGE_FULL_VAR_NAME)
                    })
                };
            }
        }

        public virtual ValidationIssue[] GetValidationIssues()
        {
            List<ValidationIssue> issues = new List<ValidationIssue>();
            // Transactions need a direct connection, so connections through an agent are rejected.
            if (UseTransactionData && !String.IsNullOrEmpty(AgentID))
                issues.Add(new ValidationIssue("Transaction Steps can not be applied for connection via Agent"));
            return issues.ToArray();
        }
    }
}
