/*
 * Keeps view definitions for integrated databases, using the same pattern as the table definition
 * service but with view checks on the driver. GetViews returns the views stored in the database
 * folder, plus any view whose database_name column matches the name of that database entity.
 * AddView files a view under the database folder before saving. UpdateView saves only an already
 * stored view. DoesDBViewExist works from a stored view definition, and DoesViewExist from a
 * connection name and a view name.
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
	/// View definitions of the integrated databases. A database folder holds its own
	/// view definitions; definitions based on it by name (DatabaseName) belong to it as well.
	/// </summary>
	[AutoRegisterService("DatabaseViewDefinitionService", typeof(IDatabaseViewDefinitionService))]
	public class DatabaseViewDefinitionService : BaseEntityService<DatabaseViewDefinition>, IDatabaseViewDefinitionService
	{
		public static IDatabaseViewDefinitionService Instance
		{
			get
			{
				// ServicesHolder receives this delegate as the way to create the service and
				// decides when to call it.
				return (IDatabaseViewDefinitionService)ServicesHolder.GetService<IDatabaseViewDefinitionService>(delegate()
				{
					return new DatabaseViewDefinitionService();
				});
			}
		}

		[UserCheck]
		public DatabaseViewDefinition[] GetViews(AbstractUserContext context, string databaseId)
		{
			if (databaseId == null)
			{
				throw new ArgumentNullException("databaseId");
			}
			if (context == null)
			{
				throw new ArgumentNullException("context");
			}

			// Only folder views with an empty DatabaseName are taken here. Views tied to a
			// database by name come from the fetch below, so none is listed twice.
			List<DatabaseViewDefinition> list = new List<DatabaseViewDefinition>(this.GetByFolderID(context, databaseId)
				.Where(t => string.IsNullOrEmpty(t.DatabaseName)).ToArray());

			Folder.Folder database = FolderService.Instance.GetByID(context, databaseId);
			if (database == null)
			{
				return list.ToArray();
			}

			// A folder without DatabaseData ends the search early, returning just the folder
			// views.
			DatabaseData databaseData = database.GetExtensionData<DatabaseData>();
			if (databaseData == null)
			{
				return list.ToArray();
			}

			// The where clause uses the database entity name as it is now. Views stored under an
			// earlier name are not matched.
			list.AddRange(this.orm.Fetch(new WhereCondition[] { new FieldWhereCondition("database_name", QueryMatchType.Equals, databaseData.GetEntity().EntityName) }, false, false));

			return list.ToArray();
		}

		[UserCheck]
		public void AddView(AbstractUserContext context, String databaseId, DatabaseViewDefinition view)
		{
			if (databaseId == null)
			{
				throw new ArgumentNullException("databaseId");
			}
			if (context == null)
			{
				throw new ArgumentNullException("context");
			}
			if (view == null)
			{
				throw new ArgumentNullException("view");
			}
			// The target folder always becomes databaseId, whatever the view held before.
			view.EntityFolderID = databaseId;
			this.Save(context, view);
		}

		[UserCheck]
		public void UpdateView(AbstractUserContext context, DatabaseViewDefinition view)
		{
			if (context == null)
			{
				throw new ArgumentNullException("context");
			}
			if (view == null)
			{
				throw new ArgumentNullException("view");
			}
			// A DefinitionId that is not stored makes this throw instead of saving, so creation is
			// left to AddView.
			if (!this.Exists(context, view.DefinitionId))
			{
				throw new LoggedException(string.Format("DatabaseViewDefinition with id {0} does not exist", view.DefinitionId));
			}
			this.Save(context, view);
		}

		/// <summary>
		/// Whether the view of the definition is in the database.
		/// </summary>
		[UserCheck]
		public bool DoesDBViewExist(AbstractUserContext context, String databaseId, String tableId)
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
			// Despite its name, tableId identifies the view definition whose TableName and
			// SchemaName are checked below.
			DatabaseViewDefinition definition = this.GetByID(context, tableId);
			if (definition == null)
			{
				throw new LoggedException(string.Format("The DatabaseViewDefinition with id = {0} is not found", tableId));
			}

			DatabaseData databaseData = definition.GetDatabaseData();
			if (databaseData == null)
			{
				throw new LoggedException(string.Format("The DatabaseDefinition with id = {0} is not found", databaseId));
			}
			return definition.GetDriver().DoesViewExistInSchema(databaseData.ConnectionString, definition.TableName, definition.SchemaName);
		}

		/// <summary>
		/// Whether a view of this name is in the database named connectionName; the schema is
		/// the one of the definition named by definitionId, when there is one.
		/// </summary>
		[UserCheck]
		public bool DoesViewExist(AbstractUserContext context, String viewName, String connectionName, String definitionId)
		{
			if (context == null)
			{
				throw new ArgumentNullException("context");
			}
			// Looks up the connection by exact, case-sensitive entity name among cached databases,
			// taking the first match and skipping entries that have no entity.
			DatabaseData databaseData = EntityCache<DatabaseData>.GetCache().AllEntities.FirstOrDefault(d => d.GetEntity() != null && d.GetEntity().EntityName == connectionName);
			if (databaseData == null)
			{
				throw new LoggedException(string.Format("The database connection {0} is not found", connectionName));
			}
			// With no usable definitionId, or one that GetByID does not resolve, the schema passed
			// to the driver is null.
			DatabaseViewDefinition definition = string.IsNullOrEmpty(definitionId) ? null : this.GetByID(context, definitionId);
			IORMDatabaseInterface driver = DatabaseDriversInfo.GetDriver(databaseData.DBType, databaseData.ConnectionString, databaseData.EntityId);
			// The driver here comes from DatabaseDriversInfo with the cached database settings,
			// and the view name is the caller's own.
			return driver.DoesViewExistInSchema(databaseData.ConnectionString, viewName, definition?.SchemaName);
		}
	}
}
