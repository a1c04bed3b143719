/*
 * Sets up SQL Server full-text search over entity_header_data when initialized, and offers a
 * catalog rebuild. On PostgreSQL, Initialize only logs a warning. Otherwise it runs the setup
 * script and turns on FolderService.USE_FULL_TEXT_SEARCH, but only when the server reports
 * full-text as installed. StartRebuildFullTextIndex rebuilds the same catalog and logs a warning
 * instead of throwing when that fails.
 */
using System;
using TorveNor.Data.ORMapper;
using TorveNor.Data.ORMapper.DatabaseDrivers;

namespace TorveNor.ServiceLayer.Services.Folder
{
    public class InitFullText : IInitializable
    {
        /// <summary>
        /// Used as the catalog name in both the setup script and the rebuild statement.
        /// </summary>
        public const string FULL_TEXT_INDEX_NAME = "entity_header_data_index";
        /// <summary>
        /// {0} is replaced by FULL_TEXT_INDEX_NAME; the catalog and index are created only when
        /// missing, while the final ALTER turns the stoplist off on every run.
        /// </summary>
        private string script = @"
IF NOT EXISTS (SELECT * FROM sys.fulltext_catalogs WHERE [name] = '{0}')
BEGIN
  CREATE FULLTEXT CATALOG {0}
      WITH ACCENT_SENSITIVITY = OFF;
END;

if NOT EXISTS(select * from sys.fulltext_indexes where object_id = object_id('entity_header_data'))
BEGIN
	CREATE FULLTEXT INDEX ON entity_header_data  
		(entity_name, entity_description, entity_type_short_name, search_contents)  
	KEY INDEX [entity_header_data_PK_INDEX]  
	ON {0}  
	WITH STOPLIST = OFF
END;

BEGIN
ALTER FULLTEXT INDEX ON entity_header_data SET STOPLIST = OFF
END;
";
        public void Initialize()
        {
            if (!(DynamicORM.DatabaseDriver is PostgreSqlDatabase))
            {
                DynamicORM orm = new DynamicORM();
                string result = orm.RunQuery("SELECT FULLTEXTSERVICEPROPERTY('IsFullTextInstalled')").Tables[0].Rows[0][0].ToString();
                // Any result other than 1, such as 0, leaves full-text search off and runs no
                // script.
                if (result == "1")
                {
                    // A CommandTimeout of 0 lets the script run without a time limit, and it runs
                    // outside a transaction.
                    orm.RunCommandWithoutTransaction(new SqlStatementQuery(string.Format(this.script, FULL_TEXT_INDEX_NAME), false) { CommandTimeout = 0});
                    FolderService.USE_FULL_TEXT_SEARCH = true;
                }
            }
            else
            {
                LogConstants.ORM.Warn("Full text searching is not supported in Orbiscale for this database type.");
            }
        }

        /// <summary>
        /// rebuilds the database's full text index for entity_header_data [SQL Server only, nothing tested for Oracle]
        /// </summary> 
        public static void StartRebuildFullTextIndex()
        {
            DynamicORM orm = new DynamicORM();
            SqlStatementQuery statement = new SqlStatementQuery(string.Format("ALTER FULLTEXT CATALOG {0} REBUILD WITH ACCENT_SENSITIVITY = OFF;", FULL_TEXT_INDEX_NAME), false);
            try
            {
                orm.RunCommandWithoutTransaction(statement);
            }
            catch (Exception ex) { LogConstants.SYSTEM.Warn(ex, "Could not rebuild search index in database.  Please contact support."); }
        }
    }
}
