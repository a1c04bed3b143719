/*
 * Base for report filter sources backed by an external database record: it keeps the record, or
 * only its id, and builds the ExternalDataDriver that subclasses read through Driver. The record
 * is fetched lazily by DatabaseId through the Database property. DatabaseName and Driver both read
 * that property, so the DatabaseId set before first use decides which database is read.
 */
using TorveNor.Data.ORMapper;
using TorveNor.Data.ORMapper.DatabaseDrivers;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Properties;
using TorveNor.ServiceLayer.Services.DatabaseIntegration;
using TorveNor.ServiceLayer.Services.Folder;

namespace TorveNor.Design.Report.Service.FilterFactory
{
    [Writable]
    public abstract class BaseIntegratedDataSource : ReportFilterSourceBase
    {
        /// <summary>
        /// Cached record; null until the record constructor sets it or Database fetches it.
        /// </summary>
        private DatabaseData database;
        private string databaseId;

        public BaseIntegratedDataSource()
        {
        }

        /// <summary>
        /// Builds the driver eagerly from the given record, whose ExtensionId becomes the persisted
        /// DatabaseId.
        /// </summary>
        public BaseIntegratedDataSource(DatabaseData database)
        {
            this.database = database;
            this.databaseId = database.ExtensionId;

            this._driver = 
                new ExternalDataDriver( 
                    DatabaseDriversInfo.GetDriver(database.DBType, database.ConnectionString, database.EntityId),
                    database.ConnectionString );
        }

        public BaseIntegratedDataSource(string databaseId)
        {
            this.databaseId = databaseId;

            this._driver = 
                new ExternalDataDriver( 
                    DatabaseDriversInfo.GetDriver(Database.DBType, database.ConnectionString, databaseId),
                    Database.ConnectionString );
        }

        [PropertyHidden]
        protected string DatabaseName
        {
            get
            {
                var folderORM = new ORM<Folder>();
                var databaseFolder = folderORM.Fetch(Database.EntityId);
                // A database whose folder is missing is an error rather than an empty name.
                if (databaseFolder == null)
                    throw new LoggedException($"Folder with id = {Database.EntityId} does not exist");

                return databaseFolder.EntityName;
            }
        }

        [WritableValue]
        [PropertyHidden]
        public string DatabaseId
        {
            get => databaseId;
            set => databaseId = value;
        }

        [PropertyHidden]
        public override IReportDataDriver Driver
        {
            get 
            {
                // Instances made by the parameterless constructor have no _driver, so a driver is
                // built from the fetched record; it is not stored, so each such read builds a new
                // one.
                if (this._driver == null)
                {
                    return new ExternalDataDriver(
                                    DatabaseDriversInfo.GetDriver(Database.DBType, Database.ConnectionString, databaseId),
                                    Database.ConnectionString );
                }
                return this._driver;
            }
        }

        protected DatabaseData Database
        {
            get
            {
                if (database is null)
                {
                    var databaseORM = new ORM<DatabaseData>();
                    database = databaseORM.Fetch(DatabaseId);
                }
                return database;
            }
        }
    }
}
