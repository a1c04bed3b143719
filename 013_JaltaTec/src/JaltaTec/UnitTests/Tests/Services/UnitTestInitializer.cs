/*
 * Prepares shared fixtures for the unit tests when Initialize is called: two password accounts are
 * created if the ORM cannot fetch them, a table and view used by DBQuery step tests are rebuilt,
 * and two designer-group accounts with different cultures are added. Account steps are guarded by
 * existence checks, so repeated runs leave existing accounts alone. The database objects, by
 * contrast, are dropped and recreated on every run, so they always start from the same three
 * inserted rows. Database errors are caught and logged inside their own method, so a failed
 * database setup does not stop the culture accounts from being created.
 */
using System;
using TorveNor;
using TorveNor.Data.ORMapper;
using TorveNor.Data.ORMapper.DatabaseDrivers;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Services.Accounts;
using TorveNor.ServiceLayer.Services.DatabaseIntegration;
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.ServiceLayer.Utilities;

namespace JaltaTec.UnitTests.Tests.Services
{
    public class UnitTestInitializer : IInitializable
    {
        /// <summary>
        /// Written to only by InitializeDbQueryTests, which logs the exception it catches.
        /// </summary>
        private readonly Log log = new Log(nameof(UnitTestInitializer));

        public UnitTestInitializer()
        {
        }

        public void Initialize()
        {
            var accountORM = new ORM<Account>();
            var allUserAccountId = "ALL USER ACCOUNT";
            var designerAccountId = "DESIGNER ACCOUNT";
            // A null result from Fetch means no account has that ID; only then is the account
            // created, so an existing account keeps its settings. The Account returned by
            // CreateAccount is not used here.
            if (accountORM.Fetch(allUserAccountId) == null)
                CreateAccount(allUserAccountId, "user@company.example");

            if (accountORM.Fetch(designerAccountId) == null)
                CreateAccount(designerAccountId, "designer@company.example");

            // Initialize the database objects needed for DBQuery step unit testing
            InitializeDbQueryTests();

            // Reached even when the database setup fails, because InitializeDbQueryTests catches
            // its own exceptions.
            CreateAccountsToTestCultures(accountORM);
        }

        /// <summary>
        /// The view is dropped before the table it selects from and recreated only after the table
        /// is filled, so each run starts from a fresh table holding the same three rows.
        /// </summary>
        private void InitializeDbQueryTests()
        {
            try
            {
                DynamicORM orm = new DynamicORM();

                DatabaseData dbData = DBQueryTestUtilities.GetDefaultConnection();

                var driver = DatabaseDriversInfo.GetDriver(dbData.DBType, new SingleConnectionStringHolder(dbData.ConnectionString));

                // Only PostgreSQL has its own branch; every other driver type falls through to the
                // T-SQL branch that uses the dbo schema.
                if (driver is PostgreSqlDatabase) //  Add driver here if different syntax is needed
                {
                    if (driver.DoesViewExist(dbData.ConnectionString, "dbquery_test_view"))
                    {
                        orm.RunQuery("DROP VIEW dbquery_test_view;");
                    }

                    if (driver.DoesTableExist(dbData.ConnectionString, "dbquery_test_table"))
                    {
                        orm.RunQuery("DROP TABLE dbquery_test_table;");
                    }

                    // SERIAL makes PostgreSQL generate the id values, which is why the insert
                    // below lists only the other three columns.
                    orm.RunQuery(@"CREATE TABLE dbquery_test_table (
                            id SERIAL,
                            first_name VARCHAR (50) NOT NULL,
                            last_name VARCHAR (50) NOT NULL,
                            country TEXT
                        );");

                    // The column list names first_name, last_name and country, so each tuple
                    // fills them in that order and id is generated.
                    orm.RunQuery(@"INSERT INTO dbquery_test_table (first_name, last_name, country) VALUES ('Peter' ,'Novak', 'Russia'), ('Mark', 'Stone', 'Russian'), ('Ivan', 'Ivanovich', 'USA');");

                    // The filter keeps rows whose country equals exactly 'Russia', so of the three
                    // inserted rows only the first one appears in the view; the second row's
                    // 'Russian' does not match.
                    orm.RunQuery(@"CREATE VIEW dbquery_test_view AS 
                        (
                            SELECT * FROM dbquery_test_table
                            WHERE CAST(dbquery_test_table.country AS VARCHAR) = 'Russia'
                        ); ");
                }
                else //MSSQL is the default
                {
                    if (driver.DoesViewExist(dbData.ConnectionString, "dbquery_test_view"))
                    {
                        orm.RunQuery("DROP VIEW dbo.dbquery_test_view;");
                    }

                    if (driver.DoesTableExist(dbData.ConnectionString, "dbquery_test_table"))
                    {
                        orm.RunQuery("DROP TABLE dbo.dbquery_test_table;");
                    }

                    // IDENTITY (1, 1) numbers the rows from 1 upward in steps of 1, so the three
                    // inserted rows get ids 1, 2 and 3 on a fresh table.
                    orm.RunQuery(@"CREATE TABLE dbo.dbquery_test_table (
                            id INT PRIMARY KEY IDENTITY (1, 1),
                            first_name VARCHAR (50) NOT NULL,
                            last_name VARCHAR (50) NOT NULL,
                            country TEXT,
                        );");

                    // There is no column list; SQL Server leaves the IDENTITY column out of an
                    // implicit insert list, so each tuple fills first_name, last_name and country
                    // in order.
                    orm.RunQuery(@"INSERT INTO dbo.dbquery_test_table VALUES ('Peter' ,'Novak', 'Russia'), ('Mark', 'Stone', 'Russian'), ('Ivan', 'Ivanovich', 'USA');");

                    // SQL Server cannot compare a TEXT column with =, so country is converted to
                    // VARCHAR first; as in the PostgreSQL branch, only the first row matches
                    // 'Russia'.
                    orm.RunQuery(@"CREATE VIEW dbo.dbquery_test_view AS 
                        (
                            SELECT * FROM [dbo].[dbquery_test_table]
                            WHERE CONVERT(VARCHAR, dbo.dbquery_test_table.country) = 'Russia'
                        ); ");
                }
            }
            catch (Exception exception)
            {
                // Any failure in the block, whether getting the connection, choosing the driver or
                // running SQL, is logged and swallowed; tests that depend on these objects then
                // fail on their own.
                log.Error(exception);
            }
        }

        /// <summary>
        /// Uses Exists rather than Fetch; each account goes into the designer group with a culture
        /// name, "de-DE" for one and "en-US" with language "Russian" for the other.
        /// </summary>
        private void CreateAccountsToTestCultures(ORM<Account> accountORM)
        {
            if (!accountORM.Exists("GERMAN ACCOUNT"))
                AccountTestUtility.AddNewAccountInDesignerGroup("GERMAN ACCOUNT", "german@company.example", "<password>", "de-DE");

            if (!accountORM.Exists("TRANSLATION ACCOUNT"))
                AccountTestUtility.AddNewAccountInDesignerGroup("TRANSLATION ACCOUNT", "translation@company.example", "<password>", "en-US", language: "Russian");
        }

        /// <summary>
        /// Builds a person account in "ACCOUNTS FOLDER" with password authentication and portal
        /// access, then adds it through AccountService under a system user context so no signed-in
        /// user is needed.
        /// </summary>
        private Account CreateAccount(string accountId, string emailAddress)
        {
            var account = new Account();
            account.AccountID = accountId;
            account.EmailAddress = emailAddress;
            account.EntityFolderID = "ACCOUNTS FOLDER";
            account.EntityDescription = "Designer account";
            account.UserType = AccountType.Person;
            account.CanUsePortal = true;
            account.AuthenticationType = UserAuthenticationType.Password;
            AccountService.Instance.AddNewAccount
                (new SystemUserContext(), account, null, "<password>");
            return account;
        }
    }
}
