/*
 * Holds the connection details of one flow transaction and lazily creates the driver and database
 * server that carry it. The named constructor stores the instance in the top flow's execution
 * data, so later steps given the same object reuse one server and therefore one transaction.
 * VerifyClosedTransactions runs over all such objects at the end of a flow and commits or rolls
 * back any transaction still open.
 */
using System.Linq;
using System.Runtime.Serialization;
using TorveNor.Data.ORMapper;
using TorveNor.Data.ORMapper.DatabaseDrivers;
using TorveNor.ServiceLayer.Services.DatabaseIntegration.DefinitionServices;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Flow;

namespace TorveNor.ServiceLayer.Services.DatabaseIntegration.FlowSteps
{
    [Writable]
    [DataContract]
    public class TransactionData : ITransactionData
    {
        /// <summary>
        /// These fields have no DataMember attribute, so DataContract serialization carries only
        /// the name and commit flag.
        /// </summary>
        private DataBaseTypeEnum dbType;
        private string connectionString;
        private IORMDatabaseInterface driver;
        private IDatabaseServer databaseServer;


        [WritableValue]
        private bool commitUnresolvedTransactions;

        [WritableValue]
        private string name;

        public TransactionData()
        {
        }

        public TransactionData(DataBaseTypeEnum dbType, string connectionString)
        {
            this.dbType = dbType;
            this.connectionString = connectionString;
        }

        /// <summary>
        /// The duplicate check runs before registration, so a clashing name throws without
        /// replacing the existing entry.
        /// </summary>
        public TransactionData(string name, DataBaseTypeEnum dbType, string connectionString) : this(dbType, connectionString)
        {
            this.name = name;
            if (FlowEngine.CurrentEngine.GetTopFlowTrackingData().ExecutionData.ContainsKey(name))
            {
                throw new LoggedException("Transaction of name " + name + " already exists. Transaction names must be unique.");
            }
            FlowEngine.CurrentEngine.GetTopFlowTrackingData().ExecutionData[name] = this;
        }

        /// <summary>
        /// Created once per instance and then reused, so every caller shares the same server and
        /// its open transaction.
        /// </summary>
        public IDatabaseServer GetDatabaseServer()
        {
            if (databaseServer == null)
            {
                databaseServer = new ExternalDatabaseServer(GetDriver(), connectionString);
            }

            return databaseServer;
        }

        private IORMDatabaseInterface GetDriver()
        {
            if (driver == null)
            {
                // Built on first use from the stored type and connection string.
                driver = DatabaseDriversHelper.GetDriver(dbType, connectionString, null);
            }

            return driver;
        }

        [DataMember]
        public bool CommitUnresolvedTransactions
        {
            get { return commitUnresolvedTransactions; }
            set { commitUnresolvedTransactions = value; }
        }

        [DataMember]
        public string TransactionName
        {
            get { return name; }
            set { name = value; }
        }

        private static Log log = new Log("TransactionHandling");

        /// <summary>
        /// Resolves every TransactionData in the flow's execution data whose server is still in a
        /// transaction. On error it rolls back; otherwise it commits only when
        /// CommitUnresolvedTransactions is set, and rolls back in every other case.
        /// </summary>
        public static void VerifyClosedTransactions(PrimaryFlowTrackingData data, bool endedInError)
        {
            foreach (TransactionData transactionData in data.ExecutionData.Values.OfType<TransactionData>())
            {
                IDatabaseServer server = transactionData.GetDatabaseServer();
                if (server.InTransaction())
                {
                    // On error the transaction is rolled back, and the commit or rollback
                    // below is not attempted.
                    if (endedInError)
                    {
                        log.Warn("Transaction Left Open.  Flow ended in error, rolling back");
                        server.Rollback(null);
                    }

                    else if (transactionData.CommitUnresolvedTransactions)
                    {
                        log.Warn("Transaction Left Open.  Committing.");
                        server.Commit(null);
                    }
                    else
                    {
                        log.Warn("Transaction Left Open.  Rolling Back.");
                        server.Rollback(null);
                    }
                }
            }
        }
    }
}
