/*
 * Stores and looks up table definitions for integrated databases, on top of BaseEntityService.
 * GetTables merges two sources: definitions kept in the database folder, and definitions anywhere
 * whose database_name holds the database entity name. AddTable and UpdateTable both end in Save.
 * AddTable first places the table in the database folder, and UpdateTable only accepts a
 * definition that already exists. The two existence checks ask a database driver whether a table
 * is present, one starting from a stored definition and the other from a connection name.
 */
using TorveNor.Data.ORMapper;
using TorveNor.Data.ORMapper.DatabaseDrivers;
using TorveNor.Design.Report.Service.Attributes;
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Utilities;
using System;
using System.Collections.Generic;
using System.Linq;

namespace TorveNor.ServiceLayer.Services.DatabaseIntegration.DefinitionServices
{
	/// <summary>
	/// Table definitions of the integrated databases. A database folder holds its own
	/// table definitions; definitions based on it by name (DatabaseName) belong to it as well.
	/// </summary>
	[AutoRegisterService("DatabaseTableDefinitionService", typeof(IDatabaseTableDefinitionService))]
	public class DatabaseTableDefinitionService : BaseEntityService<DatabaseTableDefinition>, IDatabaseTableDefinitionService
	{
		public static IDatabaseTableDefinitionService Instance
		{
			get
			{
				// The delegate is passed to ServicesHolder as the factory for this service;
				// ServicesHolder decides when it runs.
				return (IDatabaseTableDefinitionService)ServicesHolder.GetService<IDatabaseTableDefinitionService>(delegate()
				{
					return new DatabaseTableDefinitionService();
				});
			}
		}

		[UserCheck]
		public DatabaseTableDefinition[] GetTables(AbstractUserContext context, string databaseId)
		{
			if (databaseId == null)
			{
				throw new ArgumentNullException("databaseId");
			}
			if (context == null)
			{
				throw new ArgumentNullException("context");
			}

			// The IsNullOrEmpty filter keeps out folder definitions that name a database. A
			// definition based on this database therefore arrives only through the fetch below,
			// never twice, and one naming another database is left out.
			List<DatabaseTableDefinition> list = new List<DatabaseTableDefinition>(this.GetByFolderID(context, databaseId)
				.Where(t => string.IsNullOrEmpty(t.DatabaseName)).ToArray());

			Folder.Folder database = FolderService.Instance.GetByID(context, databaseId);
			// With no folder, or no DatabaseData extension on it, only the folder-held definitions
			// are returned, and that list may be empty.
			if (database == null)
			{
				return list.ToArray();
			}

			DatabaseData databaseData = database.GetExtensionData<DatabaseData>();
			if (databaseData == null)
			{
				return list.ToArray();
			}

			// The match uses the current name of the database entity, so renaming that entity
			// changes which definitions are found here.
			list.AddRange(this.orm.Fetch(new WhereCondition[] { new FieldWhereCondition("database_name", QueryMatchType.Equals, databaseData.GetEntity().EntityName) }, false, false));

			return list.ToArray();
		}

		[UserCheck]
		public void AddTable(AbstractUserContext context, String databaseId, DatabaseTableDefinition table)
		{
			if (databaseId == null)
			{
				throw new ArgumentNullException("databaseId");
			}
			if (context == null)
			{
				throw new ArgumentNullException("context");
			}
			if (table == null)
			{
				throw new ArgumentNullException("table");
			}
			// Any folder already set on the table is replaced by databaseId before the save.
			table.EntityFolderID = databaseId;
			this.Save(context, table);
		}

		[UserCheck]
		public void UpdateTable(AbstractUserContext context, DatabaseTableDefinition table)
		{
			if (context == null)
			{
				throw new ArgumentNullException("context");
			}
			if (table == null)
			{
				throw new ArgumentNullException("table");
			}
			// An update is refused for a DefinitionId that is not stored yet, so new tables have
			// to go through AddTable.
			if (!this.Exists(context, table.DefinitionId))
			{
				throw new LoggedException(string.Format("DatabaseTableDefinition with id {0} does not exist", table.DefinitionId));
			}
			this.Save(context, table);
		}

		/// <summary>
		/// Whether the table of the definition is in the database.
		/// </summary>
		[UserCheck]
		public bool DoesDBTableExist(AbstractUserContext context, String databaseId, String tableId)
		{
			if (context == null)
			{
				throw new ArgumentNullException("context");
			}
			if (databaseId == null)
			{
				throw new ArgumentNullException("databaseId");
			}
			if (tableId == null)
			{
				throw new ArgumentNullException("tableId");
			}
			DatabaseTableDefinition definition = this.GetByID(context, tableId);
			if (definition == null)
			{
				throw new LoggedException(string.Format("The DatabaseTableDefinition with id = {0} is not found", tableId));
			}

			DatabaseData databaseData = definition.GetDatabaseData();
			if (databaseData == null)
			{
				throw new LoggedException(string.Format("The DatabaseDefinition with id = {0} is not found", databaseId));
			}
			// The table name and schema come from the stored definition, not from the caller.
			return definition.GetDriver().DoesTableExistInSchema(databaseData.ConnectionString, definition.TableName, definition.SchemaName);
		}

		/// <summary>
		/// Whether a table of this name is in the database named connectionName; the schema is
		/// the one of the definition named by definitionId, when there is one.
		/// </summary>
		[UserCheck]
		public bool DoesTableExist(AbstractUserContext context, String tableName, String connectionName, String definitionId)
		{
			if (context == null)
			{
				throw new ArgumentNullException("context");
			}
			// Takes the first cached database whose entity name equals connectionName. The
			// comparison is exact and case-sensitive, and entries without an entity are skipped.
			DatabaseData databaseData = EntityCache<DatabaseData>.GetCache().AllEntities.FirstOrDefault(d => d.GetEntity() != null && d.GetEntity().EntityName == connectionName);
			if (databaseData == null)
			{
				throw new LoggedException(string.Format("The database connection {0} is not found", connectionName));
			}
			// An empty or null definitionId, or one that GetByID does not resolve, leaves
			// definition null, so a null schema is passed to the driver.
			DatabaseTableDefinition definition = string.IsNullOrEmpty(definitionId) ? null : this.GetByID(context, definitionId);
			// The driver is built from the cached database type, connection string and id, not
			// asked of a definition as in DoesDBTableExist.
			IORMDatabaseInterface driver = DatabaseDriversInfo.GetDriver(databaseData.DBType, databaseData.ConnectionString, databaseData.EntityId);
			return driver.DoesTableExistInSchema(databaseData.ConnectionString, tableName, definition?.SchemaName);
		}
	}
}
