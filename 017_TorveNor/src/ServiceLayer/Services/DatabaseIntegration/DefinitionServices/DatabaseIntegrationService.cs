/*
 * Creates, registers, looks up and releases context providers for database connections and
 * database object definitions, each kept under a new GUID id. The methods named Get…ContextId
 * build a provider, register it, and return the id that RegisterContext gives back; later calls
 * pass that id in to read, test, create, store or reload, and UnRegisterContext removes it.
 * Connection contexts sit inside a BlenderContextProvider and are found by GetDatabaseContextById,
 * while definition contexts are plain ReflectionContextProviders, so each lookup method accepts
 * only one of the two kinds. The service also builds the designer folder's database actions and
 * checks the group-based connection permissions.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TorveNor;
using TorveNor.Data.ORMapper;
using TorveNor.Design;
using TorveNor.Design.Properties;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Actions;
using TorveNor.ServiceLayer.Actions.Common;
using TorveNor.ServiceLayer.Services.Accounts;
using TorveNor.ServiceLayer.Services.ConfigurationStorage;
using TorveNor.ServiceLayer.Services.ContextData;
using TorveNor.ServiceLayer.Services.DatabaseIntegration.ConnectionContext;
using TorveNor.ServiceLayer.Services.DatabaseIntegration.IntegrationDefinitions;
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Utilities;

namespace TorveNor.ServiceLayer.Services.DatabaseIntegration.DefinitionServices
{
  [AutoRegisterService(nameof (DatabaseIntegrationService), typeof (IDatabaseIntegrationService))]
  public class DatabaseIntegrationService : IDatabaseIntegrationService
  {
    /// <summary>
    /// Registers a new instance with ServicesHolder only when none is registered yet, then always
    /// returns what ServicesHolder holds, so an implementation registered earlier takes precedence
    /// over this class.
    /// </summary>
    public static IDatabaseIntegrationService Instance
    {
      get
      {
        if (!ServicesHolder.ContainsService(typeof (IDatabaseIntegrationService)))
          ServicesHolder.RegisterService(typeof (IDatabaseIntegrationService), (object) new DatabaseIntegrationService());
        return ServicesHolder.GetService<IDatabaseIntegrationService>();
      }
    }

    public string GetDatabaseSettingsContextId(AbstractUserContext userContext)
    {
      // The id is a fresh GUID, so the unregister branch below only runs if that id is somehow
      // already taken.
      string contextId = Guid.NewGuid().ToString();
      if (ContextProviderRegistration.IsRegistered(contextId))
        ContextProviderRegistration.UnregisterProvider(contextId);
      BlenderContextProvider blenderContextProvider = new BlenderContextProvider();
      // The connection info gets the same blender that will wrap it, and the blender's only member
      // is a reflection provider over that connection info.
      DatabaseConnectionInfo connContext = new DatabaseConnectionInfo(blenderContextProvider);
      blenderContextProvider.AddProvider((IContextProvider) new ReflectionContextProvider((object) connContext));
      // Defaults are applied to the same instance the reflection provider already wraps, so they
      // show through the registered context.
      connContext.InitDefaultSettings();
      return ContextProviderRegistration.RegisterContext(contextId, (IContextProvider) blenderContextProvider);
    }

    public string GetConnectionStringByContextId(AbstractUserContext userContext, string connectionContextId)
    {
      // Throws if the id is not registered as a BlenderContextProvider; a null result means the
      // blender holds no IDatabaseDataContext target, and then null is returned.
      IDatabaseDataContext databaseContextById = GetDatabaseContextById(connectionContextId);
      return databaseContextById == null ? (string) null : databaseContextById.ConnectionString;
    }

    public DatabaseData GetConnectionByContextId(AbstractUserContext userContext, string connectionContextId)
    {
      IDatabaseDataContext databaseContextById = GetDatabaseContextById(connectionContextId);
      return databaseContextById == null ? (DatabaseData) null : databaseContextById.GetDatabaseData();
    }

    public string TestConnection(AbstractUserContext userContext, string connectionContextId)
    {
      IDatabaseDataContext databaseContextById = GetDatabaseContextById(connectionContextId);
      // Reports problems as a returned message instead of throwing when the blender has no data
      // context; the text returned by the context's own test is passed through unchanged.
      return databaseContextById == null ? "Connection Context is null" : databaseContextById.TestConnection();
    }

    private Log log = new Log("Database");

    /// <summary>
    /// Returns the entity headers that DatabaseObjectsDataSource selects for the connection folder,
    /// or an empty array when there are none; DeleteConnection relies on this to refuse deletion.
    /// </summary>
    public EntityHeaderData[] GetDependentDefinitions(
      AbstractUserContext userContext,
      string connectionFolderId)
    {
      List<EntityHeaderData> entityHeaderDataList = new List<EntityHeaderData>();
      CompositeSelectStatement statement = new CompositeSelectStatement();
      new DatabaseObjectsDataSource()
      {
        FolderId = connectionFolderId
      }.Apply(statement);
      foreach (IORMEntity selectResult in new DynamicORM().Fetch(typeof (EntityHeaderData), (ReturnSetSQLStatement) statement, false, false))
        entityHeaderDataList.Add(selectResult as EntityHeaderData);
      return entityHeaderDataList.ToArray();
    }

    public string GetDatabaseObjectContextId(
      AbstractUserContext userContext,
      string connectionContextId,
      string folderId,
      DatabaseObjectType objectType)
    {
      string contextId = Guid.NewGuid().ToString();
      if (ContextProviderRegistration.IsRegistered(contextId))
        ContextProviderRegistration.UnregisterProvider(contextId);
      // The factory picks the context class from objectType; when it returns null, this method
      // returns null and registers nothing.
      IDatabaseDefinitionContext context = DatabaseContextFactory.GetContext(objectType);
      if (context == null)
        return (string) null;
      // Init runs before FolderId is set, so the folder is assigned to an already initialised
      // context.
      context.Init(connectionContextId);
      context.FolderId = folderId;
      ReflectionContextProvider provider = new ReflectionContextProvider((object) context);
      return ContextProviderRegistration.RegisterContext(contextId, (IContextProvider) provider);
    }

    public string GetDatabaseObjectContextIdByObectId(
      AbstractUserContext userContext,
      string connectionContextId,
      string objectId)
    {
      // The entity is looked up with a SystemUserContext, not the caller's context; an unknown id
      // throws.
      EntityHeaderData entity = FolderService.Instance.GetEntityByID((AbstractUserContext) new SystemUserContext(), objectId);
      if (entity == null)
        throw new LoggedException("could not find entity with id " + objectId);
      // The context class is chosen from the Type named by the entity's stored TypeName rather
      // than from an object type value.
      IDatabaseDefinitionContext context = DatabaseContextFactory.GetContext(TypeUtilities.FindTypeByFullName(entity.TypeName, true));
      if (context == null)
        return (string) null;
      // Unlike GetDatabaseObjectContextId, the id is generated only after a context was found, so
      // a null context returns before any id exists.
      string contextId = Guid.NewGuid().ToString();
      if (ContextProviderRegistration.IsRegistered(contextId))
        ContextProviderRegistration.UnregisterProvider(contextId);
      // Passing objectId makes the context start from the existing object instead of a new one.
      context.Init(connectionContextId, objectId);
      ReflectionContextProvider provider = new ReflectionContextProvider((object) context);
      return ContextProviderRegistration.RegisterContext(contextId, (IContextProvider) provider);
    }

    public string GetDatabaseSettingsContextIdByObjectId(AbstractUserContext userContext, string objectId)
    {
      EntityHeaderData entity = FolderService.Instance.GetEntityByID((AbstractUserContext) new SystemUserContext(), objectId);
      if (entity == null)
        throw new LoggedException("could not find entity with id " + objectId);
      // Loads the stored definition by its resolved type and id; a missing record throws below,
      // and only DatabaseName is taken from it.
      AbstractDatabaseDefinition definition = (AbstractDatabaseDefinition) new DynamicORM().Fetch(TypeUtilities.FindTypeByFullName(entity.TypeName, true), objectId, false, false);
      if (definition == null)
        throw new LoggedException("object is not AbstractDatabaseDefinition, id = " + objectId);
      string contextId = Guid.NewGuid().ToString();
      if (ContextProviderRegistration.IsRegistered(contextId))
        ContextProviderRegistration.UnregisterProvider(contextId);
      // Wraps an ExistingConnectionContext named after the definition's database in a blender, the
      // same layout as the other connection contexts.
      BlenderContextProvider provider = new BlenderContextProvider();
      provider.AddProvider((IContextProvider) new ReflectionContextProvider((object) new ExistingConnectionContext()
      {
        ConnectionName = definition.DatabaseName
      }));
      return ContextProviderRegistration.RegisterContext(contextId, (IContextProvider) provider);
    }

    public void UnRegisterContext(AbstractUserContext userContext, string contextId)
    {
      // Unknown or already removed ids are ignored, so calling this twice is harmless.
      if (!ContextProviderRegistration.IsRegistered(contextId))
        return;
      ContextProviderRegistration.UnregisterProvider(contextId);
    }

    public void StoreDatabaseObjectFromContext(AbstractUserContext userContext, string contextId)
    {
      // Only a bare ReflectionContextProvider is accepted, so ids from the blender-based
      // connection methods are rejected with a LoggedException.
      if (!(ContextProviderRegistration.Get(contextId, true, true, false) is ReflectionContextProvider contextProvider))
        throw new LoggedException("Reflection Context provider not found with Id: " + contextId);
      if (!(contextProvider.Target is IDatabaseDefinitionContext target))
        throw new LoggedException("Context provides not an IDatabaseObjectInfo type");
      // Persisting is left to the context itself; this method only locates it.
      target.Store();
    }

    public void ReloadConnectionInfo(AbstractUserContext userContext, string objectContextId)
    {
      // Same lookup rules as StoreDatabaseObjectFromContext: the id must map to a reflection
      // provider whose target is an IDatabaseDefinitionContext.
      if (!(ContextProviderRegistration.Get(objectContextId, true, true, false) is ReflectionContextProvider contextProvider))
        throw new LoggedException("Reflection Context provider not found with Id: " + objectContextId);
      if (!(contextProvider.Target is IDatabaseDefinitionContext target))
        throw new LoggedException("Context provides not an IDatabaseObjectInfo type");
      target.ReloadConnectionInfo();
    }

    public static BaseActionType[] GetIntegrationActionsForDesignerFolder(
      string folderId)
    {
      // With the deployment lock enabled no create actions are offered at all. Otherwise the Order
      // values, not the array positions, give the sequence: Table 20, View 21, Procedure 22,
      // Relationship 23, Query 24.
      return Settings.GetSettings().DeploymentLockEnabled ? new BaseActionType[0] : new BaseActionType[]
      {
        (BaseActionType) new RunFlowWithDataAction("Add Procedure", "Add Procedure", Constants.ACTION_CATEGORY_DATATYPES_INT, "0457b4bb-d9c8-11e4-bf03-d850e6bbcdbe", new DataPair[2]
        {
          new DataPair("objectType", (object) DatabaseObjectType.Procedure),
          new DataPair("folderId", (object) folderId)
        }, false)
        {
          SubCategory = "Database Integration",
          Order = 22,
          Filtered = true,
          CreateGalleryBehaviorIcon = "database-procedure"
        },
        (BaseActionType) new RunFlowWithDataAction("Add Table", "Add Table", Constants.ACTION_CATEGORY_DATATYPES_INT, "cd7698bd-1b54-4435-9511-52c60c7ba342", new DataPair[1]
        {
          new DataPair("folderId", (object) folderId)
        }, false)
        {
          SubCategory = "Database Integration",
          Order = 20,
          Filtered = true,
          CreateGalleryBehaviorIcon = "database-table"
        },
        (BaseActionType) new RunFlowWithDataAction("Add View", "Add View", Constants.ACTION_CATEGORY_DATATYPES_INT, "b8bdd0e1-2b07-4bd4-93b9-89c14252aae4", new DataPair[2]
        {
          new DataPair("objectType", (object) DatabaseObjectType.View),
          new DataPair("folderId", (object) folderId)
        }, false)
        {
          SubCategory = "Database Integration",
          Order = 21,
          Filtered = true,
          CreateGalleryBehaviorIcon = "database-view"
        },
        (BaseActionType) new EditObjectAction(typeof (AddEditTableRelationship), "Add Relationship", "Add Table Relationship", Constants.ACTION_CATEGORY_DATATYPES_INT, "Add Relationship", (object) new AddEditTableRelationship(folderId), (SetValueDelegate) ((context, o) => ((AddEditTableRelationship) o).Store()))
        {
          AllowGroupActions = false,
          Order = 23,
          SubCategory = "Database Integration",
          OkActionName = "Add Relationship",
          CancelActionName = (string) null,
          Filtered = true,
          CreateGalleryBehaviorIcon = "database-relationship"
        },
        (BaseActionType) new RunFlowWithDataAction("Add Query", "Add Query", Constants.ACTION_CATEGORY_DATATYPES_INT, "edd3e244-0d22-47db-ad74-1da715f9f825", new DataPair[1]
        {
          new DataPair("folderId", (object) folderId)
        }, false)
        {
          SubCategory = "Database Integration",
          Order = 24,
          Filtered = true,
          CreateGalleryBehaviorIcon = "database-query"
        }
      };
    }

    /// <summary>
    /// Administrators always pass; otherwise missing DesignerSettings denies, and any one of the
    /// account's groups listed in GroupsCanCreateConnection grants. For example, groups g1 and g2
    /// with the list holding g2 returns true at g2. userContext must be non-null here.
    /// </summary>
    internal static bool CanUserCreateConnection(AbstractUserContext userContext)
    {
      if (userContext.GetAccount().IsAdministrator())
        return true;
      DesignerSettings settings = ModuleSettingsAccessor<DesignerSettings>.GetSettings();
      if (settings == null)
        return false;
      string[] groupsCanCreateConnection = settings.GroupsCanCreateConnection;
      foreach (Group userGroup in userContext.GetAccount().GetGroupsForCurrentAccount())
      {
        // FirstOrDefault yields the matching id or null, and the whitespace test turns that into a
        // yes or no, so null or blank list entries never grant access.
        if (!string.IsNullOrWhiteSpace(((IEnumerable<string>) groupsCanCreateConnection).FirstOrDefault<string>((Func<string, bool>) (id => id.Equals(userGroup.GroupId)))))
          return true;
      }
      return false;
    }

    internal static bool CanUserSeeConnectionString(AbstractUserContext userContext)
    {
      // Unlike CanUserCreateConnection, a null context is handled here and simply denies.
      if (userContext == null)
        return false;
      if (userContext.GetAccount().IsAdministrator())
        return true;
      DesignerSettings settings = ModuleSettingsAccessor<DesignerSettings>.GetSettings();
      if (settings == null)
        return false;
      // Same group matching as CanUserCreateConnection, applied to GroupsCanSeeConnectionString.
      string[] seeConnectionString = settings.GroupsCanSeeConnectionString;
      foreach (Group userGroup in userContext.GetAccount().GetGroupsForCurrentAccount())
      {
        if (!string.IsNullOrWhiteSpace(((IEnumerable<string>) seeConnectionString).FirstOrDefault<string>((Func<string, bool>) (id => id.Equals(userGroup.GroupId)))))
          return true;
      }
      return false;
    }

    internal static IDatabaseDataContext GetDatabaseContextById(string connectionContextId)
    {
      // Any registration that is not a BlenderContextProvider, including an unknown id, throws
      // here instead of returning null.
      if (!(ContextProviderRegistration.Get(connectionContextId, true, true, false) is BlenderContextProvider contextProvider))
        throw new LoggedException("Blender Context provider not found with Id: " + connectionContextId);
      IDatabaseDataContext databaseContextById = (IDatabaseDataContext) null;
      IContextProvider[] providers = contextProvider.GetProviders();
      // The scan stops at the first reflection member whose target is an IDatabaseDataContext; for
      // members [X, Reflection(DatabaseConnectionInfo)] it returns the connection info at index 1.
      // If none matches, null is returned.
      for (int index = 0; databaseContextById == null && index < ((IEnumerable<IContextProvider>) providers).Count<IContextProvider>(); ++index)
      {
        if (providers[index] is ReflectionContextProvider reflectionContextProvider && reflectionContextProvider.Target is IDatabaseDataContext)
          databaseContextById = reflectionContextProvider.Target as IDatabaseDataContext;
      }
      return databaseContextById;
    }

    public string GetCreateConnectionContextId(AbstractUserContext userContext)
    {
      string contextId = Guid.NewGuid().ToString();
      if (ContextProviderRegistration.IsRegistered(contextId))
        ContextProviderRegistration.UnregisterProvider(contextId);
      BlenderContextProvider provider = new BlenderContextProvider();
      // As in GetDatabaseSettingsContextId, the context receives the blender that wraps it.
      provider.AddProvider((IContextProvider) new ReflectionContextProvider((object) new CreateConnectionContext(provider)));
      return ContextProviderRegistration.RegisterContext(contextId, (IContextProvider) provider);
    }

    public void CreateConnection(AbstractUserContext userContext, string contextId)
    {
      IDatabaseDataContext databaseContextById = GetDatabaseContextById(contextId);
      // Unlike the getters, a blender without a data context is treated as an error here.
      if (databaseContextById == null)
        throw new LoggedException(string.Format("Database Data Context is null for contextId =: {0}", (object) contextId));
      DatabaseData databaseData = databaseContextById.GetDatabaseData();
      // The connection is created under a SystemUserContext; its name comes from the context, and
      // the type, string, agent and flow come from the DatabaseData.
      DatabaseDataService.Instance.CreateDatabaseData((AbstractUserContext) new SystemUserContext(), databaseData.DBType, databaseData.ConnectionString, databaseContextById.ConnectionName, databaseData.AgentId, false, databaseData.FlowId);
    }

    public void DeleteConnection(AbstractUserContext userContext, string connectionFolderId)
    {
      // The folder is fetched with the caller's context, and a missing folder throws
      // FolderNotFoundException carrying the id.
      TorveNor.ServiceLayer.Services.Folder.Folder byId = FolderService.Instance.GetByID(userContext, connectionFolderId);
      if (byId == null)
        throw new FolderNotFoundException()
        {
          FolderID = connectionFolderId
        };
      DatabaseData extensionData = (DatabaseData) byId.ExtensionData;
      // A folder with no DatabaseData extension is left in place without error.
      if (extensionData == null)
        return;
      // Any dependent definition blocks deletion, and the message names the connection.
      if (this.GetDependentDefinitions(userContext, connectionFolderId).Length != 0)
        throw new BusinessRuleException(string.Format("Cannot delete database connection {0} because there are integrations that depend on it.", (object) extensionData.ConnectionName));
      byId.Delete();
    }

    public bool TestConnectionByConnectionString(
      AbstractUserContext userContext,
      DataBaseTypeEnum dataBaseType,
      string connectionString)
    {
      DatabaseData databaseData = new DatabaseData(dataBaseType, connectionString);
      // Starts an asynchronous test using the holder's current user context, not the userContext
      // argument, then waits up to 1.5 minutes (90 seconds) for the request.
      string requestId = DatabaseDataService.Instance.StartTestConnection(UserContextHolder.GetCurrent(), databaseData.DBType, databaseData.ConnectionString, databaseData.AgentId, databaseData.UseCurrentDatabase);
      // Only a Complete status counts as success; any other status returned after the wait yields
      // false.
      return DatabaseDataService.Instance.GetRequestStatusWithTimeout(UserContextHolder.GetCurrent(), requestId, TimeSpan.FromMinutes(1.5)) == RequestStatus.Complete;
    }
  }
}
