/*
 * Builds key-to-item lookup lists for types generated from database definitions (tables, views,
 * queries and stored procedures). DBIntegrationLookupProvider.GetLookupItems resolves a requested
 * type in three steps: its DatabaseDefinitionType row, then the definition's entity header, then
 * the .NET type named in that header. That type selects a provider from the
 * DBLookupListRegistration singleton. Each concrete provider registers itself there in Initialize
 * under its definition class, so Initialize must have run before lookups can find it. The shared
 * base class turns the rows returned by a provider's GetData into typed objects and keys them.
 */
using TorveNor.Data.DataTypes;
using TorveNor.Data.ORMapper;
using TorveNor.Design.DataStructure;
using TorveNor.Design.Flow.CoreSteps;
using TorveNor.Design.Flow.Mapping;
using TorveNor.Design.ToolboxFilter;
using TorveNor.ServiceLayer.Services.DatabaseIntegration.DefinitionServices;
using TorveNor.ServiceLayer.Services.DatabaseIntegration.FlowSteps;
using TorveNor.ServiceLayer.Services.DatabaseIntegration.IntegrationDefinitions;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Utilities;
using TorveNor.Utilities.Data;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using TorveNor;
using TorveNor.Utilities.Profiler;
using TorveNor.Design;

namespace TorveNor.ServiceLayer.Services.DatabaseIntegration
{
    /// <summary>
    /// Registry that maps a definition class to the provider able to read lookup rows for
    /// definitions of that class.
    /// </summary>
    public class DBLookupListRegistration : RegistrationBase<IDBIntegrationLookupLitsProvider>
    {
        /// <summary>
        /// Created once when the type is first used, so every provider's Initialize and every
        /// lookup share one registry.
        /// </summary>
        private static DBLookupListRegistration instance = new DBLookupListRegistration();
        public static DBLookupListRegistration Instance => instance;
    }

    /// <summary>
    /// Entry point for lookup lists. It finds the specific provider at call time and passes the
    /// work to it.
    /// </summary>
    public class DBIntegrationLookupProvider : ILookupListProvider, IInitializable
    {
        public Dictionary<string, object> GetLookupItems(Type t)
        {
            Dictionary<string, object> returnValue = new Dictionary<string, object>();

            // Matches on the type's full name. If several rows share that name, FirstOrDefault
            // uses the first one fetched.
            var repositoryInfo = new ORM<DatabaseDefinitionType>().Fetch(new WhereCondition[] { new FieldWhereCondition(
                "definition_type_full_name", QueryMatchType.Equals, t.FullName) }).FirstOrDefault();

            if (repositoryInfo == null)
            {
                return returnValue;
            }

            // The definition id is used twice: to load the entity header here, and later as the
            // definitionId handed to the provider.
            var implementingType = repositoryInfo.DefinitionId;
            DynamicORM dORM = new DynamicORM();
            EntityHeaderData typeAsEntity = dORM.Fetch(typeof(EntityHeaderData), implementingType) as EntityHeaderData;

            if (typeAsEntity == null)
            {
                return returnValue;
            }

            // The header's TypeName names the definition class, for example
            // DatabaseTableDefinition. That class is the key the providers register under in their
            // Initialize methods.
            var lookupDataType = TypeUtilities.FindTypeByFullName(typeAsEntity.TypeName);

            // Null when no provider has registered for that class. The caller then gets an empty
            // dictionary rather than an exception.
            var returnProvider = DBLookupListRegistration.Instance.GetObject(lookupDataType);
            if (returnProvider == null)
                return returnValue;

            return returnProvider.GetLookupItems(t, implementingType);
        }

        /// <summary>
        /// The types generated for database definitions, whose lookup items GetLookupItems finds:
        /// the short type name with the full name as value.
        /// </summary>
        public ICollection<ILookupListValue> GetLookupListValues()
        {
            // Rows with an empty full name are skipped. The label is the text after the last dot,
            // so "A.B.Customer" gives "Customer". A name with no dot gives LastIndexOf -1, the
            // substring starts at 0, and the whole name is kept.
            return new ORM<DatabaseDefinitionType>().Fetch()
                .Where(d => !string.IsNullOrEmpty(d.DefinitionTypeFullName))
                .Select(d => (ILookupListValue)new LookupListValue(d.DefinitionTypeFullName.Substring(d.DefinitionTypeFullName.LastIndexOf('.') + 1), d.DefinitionTypeFullName))
                .ToList();
        }

        public void Initialize()
        {
            // Registers this provider in the general lookup registry under BaseProfiledObject.
            LookupListRegistration.Instance.RegisterObjectForType(typeof(BaseProfiledObject), this);
        }
    }

    public abstract class DBDefinitionLookupProvider : IDBIntegrationLookupLitsProvider
    {
        /// <summary>
        /// Shared by all four providers. GetData supplies raw rows, the rows become instances of
        /// the requested type, and each instance is stored under a string key.
        /// </summary>
        public Dictionary<string, object> GetLookupItems(Type type, string definitionId)
        {
            Dictionary<string, object> returnValue = new Dictionary<string, object>();

            var itemInfo = GetData(definitionId);

            if(itemInfo == null)
            {
                return returnValue;
            }

            // The requested type's full name is resolved in the current user's context.
            // ReturnStepHelper.GetDynamicList needs that resolved type to build the row objects.
            var decisionsType = DataStructureService.Instance.
                GetDecisionsTypeByFullName(UserContextHolder.GetCurrent(), type.FullName);

            object[] itemList = ReturnStepHelper.GetDynamicList(itemInfo.Rows, decisionsType).ToArray();

            // The first member marked with LookupListKeyFieldAttribute becomes the key.
            var primaryKeyField = DataUtilities.GetDataMemberAccessorsForClass(type).FirstOrDefault(dma => dma.Target.GetCustomAttribute<LookupListKeyFieldAttribute>() != null);

            if (primaryKeyField != null)
            {
                foreach (object item in itemList)
                {
                    object key = primaryKeyField.GetValue(item);

                    // Items with a null key are left out. Items whose keys have the same string
                    // form overwrite each other, so the later row wins.
                    if (key != null)
                        returnValue[key.ToString()] = item;
                }
            }
            else
            {
                foreach (object item in itemList)
                {
                    // With no key member, the item's ToString text is the key. Items that print
                    // the same collapse to the last one.
                    returnValue[item.ToString()] = item;
                }
            }
            return returnValue;
        }

        /// <summary>
        /// Returns null when the definition is missing or cannot serve as a lookup. The base method
        /// then returns an empty dictionary.
        /// </summary>
        public abstract QueryPreview GetData(string definitionId);
    }

    public class TableLookupProvider : DBDefinitionLookupProvider, IInitializable
    {
        public override QueryPreview GetData(string definitionId)
        {
            DatabaseTableDefinition def = new ORM<DatabaseTableDefinition>().Fetch(definitionId);

            if (def == null)
            {
                return null;
            }

            // Selects only the fields listed on the definition. Each field name passes through the
            // definition's driver, which also decides quoting.
            var ssEditor = new SimpleSelectStatement(def.TableName, def.SchemaName) { IsTableNameQuoted = def.IsTableNameQuoted };
            ssEditor.Fields.AddRange(def.Fields.Select(f => def.GetDriver().GetSafeFieldName(f.Name, f.IsQuoted)));
            // Limits the number of rows returned to the designer's lookup-list size setting.
            ssEditor.Top = TorveNor.Design.DesignerSettings.Instance.MaxLookupListSize;

            // Runs synchronously against the definition's own database type, connection string,
            // agent and entity id.
            return Services.DatabaseIntegration.DefinitionServices.QueryDefinitionService.DirectInstance.RunReturnSetSQLStatementSync(
                UserContextHolder.GetCurrent(), def.GetDatabaseData().DBType, def.GetDatabaseData().ConnectionString, ssEditor, def.AgentId,  def.GetDatabaseData().EntityId);
        }

        public void Initialize()
        {
            // This registration key must match the type named in the entity header, or
            // GetLookupItems finds no provider for table definitions.
            DBLookupListRegistration.Instance.RegisterObjectForType(typeof(DatabaseTableDefinition), this);
        }
    }

    public class ViewLookupProvider : DBDefinitionLookupProvider, IInitializable
    {
        public override QueryPreview GetData(string definitionId)
        {
            DatabaseViewDefinition def = new ORM<DatabaseViewDefinition>().Fetch(definitionId);

            if (def == null)
            {
                return null;
            }

            // Built the same way as the table select: the view's listed fields, capped at the
            // lookup-list size.
            var ssEditor = new SimpleSelectStatement(def.TableName, def.SchemaName) { IsTableNameQuoted = def.IsTableNameQuoted };
            ssEditor.Fields.AddRange(def.Fields.Select(f => def.GetDriver().GetSafeFieldName(f.Name, f.IsQuoted)));
            ssEditor.Top = TorveNor.Design.DesignerSettings.Instance.MaxLookupListSize;
            return Services.DatabaseIntegration.DefinitionServices.QueryDefinitionService.DirectInstance.RunReturnSetSQLStatementSync(
                UserContextHolder.GetCurrent(), def.GetDatabaseData().DBType, def.GetDatabaseData().ConnectionString, ssEditor, def.AgentId, def.GetDatabaseData().EntityId);
        }

        public void Initialize()
        {
            DBLookupListRegistration.Instance.RegisterObjectForType(typeof(DatabaseViewDefinition), this);
        }
    }

    public class QueryLookupProvider : DBDefinitionLookupProvider, IInitializable
    {
        
        public override QueryPreview GetData(string definitionId)
        {
            DatabaseQueryDefinition def = new ORM<DatabaseQueryDefinition>().Fetch(definitionId);

            if (def == null)
            {
                return null;
            }

            // Only queries flagged CanBeLookup produce lookup rows. Any other query yields an
            // empty list.
            if (!def.CanBeLookup)
            {
                return null;
            }

            // Runs with an empty parameter array, so the query text is sent with no values bound.
            var ssEditor = new SqlQueryWithParams(def.Query, new CommandParam[0]);
            ssEditor.MaxResultSetSize = TorveNor.Design.DesignerSettings.Instance.MaxLookupListSize;
            return Services.DatabaseIntegration.DefinitionServices.QueryDefinitionService.DirectInstance.RunReturnSetSQLStatementSync(
                UserContextHolder.GetCurrent(), def.GetDatabaseData().DBType, def.GetDatabaseData().ConnectionString, ssEditor, def.AgentId, def.GetDatabaseData().EntityId);
        }

        public void Initialize()
        {
            DBLookupListRegistration.Instance.RegisterObjectForType(typeof(DatabaseQueryDefinition), this);
        }
    }

    public class ProcedureLookupProvider : DBDefinitionLookupProvider, IInitializable
    {
        
        public override QueryPreview GetData(string definitionId)
        {
            DatabaseStoredProcedureDefinition def = new ORM<DatabaseStoredProcedureDefinition>().Fetch(definitionId);

            if (def == null)
            {
                return null;
            }

            if (!def.CanBeLookup)
            {
                return null;
            }

            // Calls the procedure without a ref cursor. No row-count limit is set on this
            // statement, unlike the other three providers.
            var psStoredProc = new ExecuteStoredProcedureWithReturn(def.StoredProcName, def.SchemaName)
            {
                MustAddRefCursor = false,
                IsQuoted = def.IsProcedureNameQuoted
            };

            return Services.DatabaseIntegration.DefinitionServices.QueryDefinitionService.DirectInstance.RunReturnSetSQLStatementSync(
                UserContextHolder.GetCurrent(), def.GetDatabaseData().DBType, def.GetDatabaseData().ConnectionString, psStoredProc, def.AgentId, def.GetDatabaseData().EntityId);
        }

        public void Initialize()
        {
            DBLookupListRegistration.Instance.RegisterObjectForType(typeof(DatabaseStoredProcedureDefinition), this);
        }
    }
}
