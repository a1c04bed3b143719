/*
 * A flow step that opens a database transaction and returns a TransactionData object so that later
 * steps can run their statements inside it. The connection is found by matching databaseFolderId
 * against cached DatabaseData entities, refreshed before validation and before each run. Run reads
 * the transaction name, isolation level and commit flag from its inputs, plus a connection string
 * when the override is on. It then creates the TransactionData, which registers itself under its
 * name in the top flow's execution data, and starts the transaction on its server. Validation
 * rejects connections made through an agent.
 */
using TorveNor.Data.ORMapper;
using TorveNor.Design.Flow;
using TorveNor.Design.Flow.CoreSteps;
using TorveNor.Design.Flow.Interface;
using TorveNor.Design.Flow.Mapping;
using TorveNor.Design.Flow.Service;
using TorveNor.Design.Flow.StepImplementations;
using TorveNor.Design.Properties.Attributes;
using TorveNor.ServiceLayer.Services.DatabaseIntegration.DefinitionServices;
using TorveNor.ServiceLayer.Services.Folder;
using System;
using System.Collections.Generic;
using System.Linq;
using TorveNor.Design.Properties;
using TorveNor.Design.ConfigurationStorage.Attributes;

namespace TorveNor.ServiceLayer.Services.DatabaseIntegration.FlowSteps
{
    [Writable]
    [ShapeImageAndColorProvider(null, "flow step images|database.svg")]
    public class StartTransactionStep : BaseFlowAwareStep, IValidationSource, IAddedToFlow, IDefaultInputMappingStep
    {
        /// <summary>
        /// These names are both the inputs declared in InputData and the keys Run reads, and
        /// TRANSACTION_DATA names the output.
        /// </summary>
        protected const string OUTCOME_PATH = "Done";
        protected const string CONNECTION_STRING = "Connection String";
        protected const string TRANSACTION_DATA = "Transaction Data";
        protected const string TRANSACTION_NAME = "Transaction Name";
        protected const string ISOLATION_LEVEL = "Isolation Level";
        protected const string COMMIT_UNRESOLVED_TRANSACTIONS = "Commit Unresolved Transactions";

        /// <summary>
        /// Only this id is stored; databaseData is looked up again from it.
        /// </summary>
        [WritableValue]
        protected string databaseFolderId;

        /// <summary>
        /// Refreshed by InitDatabaseData in GetValidationIssues and Run.
        /// </summary>
        private DatabaseData databaseData;

        private Boolean useCustomConnectionSting;

        public StartTransactionStep()
        {

        }

        public StartTransactionStep(string databaseFolderId)
        {
            this.databaseFolderId = databaseFolderId;
            InitDatabaseData();
        }

        protected void InitDatabaseData()
        {
            if (String.IsNullOrEmpty(databaseFolderId))
            {
                this.databaseData = null;
            }
            // Picks the first cached DatabaseData whose Folder entity exists and has this folder
            // id; null if none matches.
            databaseData = EntityCache<DatabaseData>.GetCache().AllEntities.FirstOrDefault((dd) => dd.GetEntity<Folder.Folder>() != null && dd.GetEntity<Folder.Folder>().FolderID == databaseFolderId);
        }

        [WritableValue]
        [PropertyClassification(new string[] {"Environment" }, "Override Connection String", 0)]
        public bool UseCustomConnectionString
        {
            get { return useCustomConnectionSting; }
            // InputData is signalled as changed as well, because the connection string input
            // exists only while this flag is on.
            set {
                useCustomConnectionSting = value;
                OnPropertyChanged("UseCustomConnectionString");
                OnPropertyChanged("InputData");                
            }
        }

        [PropertyClassification(1, "Database Provider", "Database Information")]
        [ReadonlyEditor]
        public string DatabaseType
        {
            get
            {
                if (databaseData == null) return "DB Connection not Found";
                return databaseData.DBType.ToString();
            }
            set
            {
            }
        }

       
        [PropertyClassification( 0, "Connection Name", "Database Information")]
        [ReadonlyEditor]
        public string DBConnectionName
        {
            get
            {
                if (databaseData == null) return "DB Connection not Found";
                return databaseData.ConnectionName;
            }
            set
            {
            }
        }

        /// <summary>
        /// Agent connections are rejected because the agent path in BaseUpdatedStep sends
        /// statements through the query service and never uses TransactionData.
        /// </summary>
        public ValidationIssue[] GetValidationIssues()
        {
            InitDatabaseData();
            if (databaseData != null && !String.IsNullOrEmpty(databaseData.AgentId))
            {
                return new ValidationIssue[] { new ValidationIssue("Transaction Steps can not be applied for connection via Agent") };
            }
            return new ValidationIssue[] { };
        }
        
        /// <summary>
        /// Gives the step its default name when it is placed in a flow.
        /// </summary>
        public void AddedToFlow()
        {
            if(Flow != null && FlowStep != null)
            {
                FlowEditService.SetDefaultStepName(Flow, FlowStep, StepName);
            }
        }

        public void RemovedFromFlow()
        {
        }

        /// <summary>
        /// Adds no entities of its own to an export.
        /// </summary>
        public IORMEntity[] GetExportEntities(IORMEntity[] entities)
        {
            return new IORMEntity[] { };
        }

        /// <summary>
        /// Inputs are cast directly to their declared types, so each must be supplied with that
        /// type.
        /// </summary>
        public ResultData Run(StepStartData data)
        {
            InitDatabaseData();

            // The database type still comes from databaseData even when the connection string is
            // overridden.
            string connectionString = UseCustomConnectionString ? (string)data.Data[CONNECTION_STRING] : databaseData.ConnectionString;
            string transactionName = (string)data.Data[TRANSACTION_NAME];
            System.Data.IsolationLevel isolationLevel = (System.Data.IsolationLevel)data.Data[ISOLATION_LEVEL];
            bool commitUnresolvedTransactions = (bool)data.Data[COMMIT_UNRESOLVED_TRANSACTIONS];


            // The constructor registers this object under transactionName in the top flow's data
            // and throws if that name is already taken.
            TransactionData transactionData = new TransactionData(transactionName, this.databaseData.DBType, connectionString);

            transactionData.CommitUnresolvedTransactions = commitUnresolvedTransactions;

            // The transaction is opened here and stays open on this server until a later step or
            // VerifyClosedTransactions ends it.
            transactionData.GetDatabaseServer().StartTransaction(isolationLevel, transactionName);

            Dictionary<string, object> outputData = new Dictionary<string, object>();
            outputData.Add(TRANSACTION_DATA, transactionData);

            return new ResultData(OUTCOME_PATH, outputData);
        }
        /// <summary>
        /// One "Done" outcome that carries the TransactionData for later steps.
        /// </summary>
        public override OutcomeScenarioData[] OutcomeScenarios
        {
            get
            {
                List<OutcomeScenarioData> outcomeData = new List<OutcomeScenarioData>();
                outcomeData.Add(new OutcomeScenarioData(OUTCOME_PATH, 
                                                        new DataDescription[]{new DataDescription(typeof(TransactionData), TRANSACTION_DATA)}));
                
                return outcomeData.ToArray();
            }
        }

        public IInputMapping[] DefaultInputs
        {
             get
            {
                return new IInputMapping[]{ };
            }
        }
        public string StepName
        {
            get { return string.Format("Start Transaction"); }
        }
        /// <summary>
        /// The connection string input comes first and appears only when the override is on; the
        /// other three are always present.
        /// </summary>
        public DataDescription[] InputData
        {
            get
            {
                List<DataDescription> inputs = new List<DataDescription>();
                
                if(UseCustomConnectionString) inputs.Add(new DataDescription(typeof(string), CONNECTION_STRING));

                inputs.Add(new DataDescription(typeof(string), TRANSACTION_NAME));
                inputs.Add(new DataDescription(typeof(bool), COMMIT_UNRESOLVED_TRANSACTIONS));
                inputs.Add(new DataDescription(typeof(System.Data.IsolationLevel), ISOLATION_LEVEL));
                return inputs.ToArray();
            }
        }
    }
}
