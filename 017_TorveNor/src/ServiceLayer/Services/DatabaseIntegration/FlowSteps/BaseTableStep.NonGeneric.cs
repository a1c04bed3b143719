/*
 * Abstract base for database flow steps bound to one stored table definition by tableDefinitionId.
 * The definition, its database record, its driver and its generated dynamic type are each resolved
 * on first access for the current user, then cached in private fields. Subclasses should therefore
 * read them through the properties, not the fields. Helpers derive key fields from the definition,
 * validation reports a missing definition or dynamic type, and export adds the definition to the
 * exported entities.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TorveNor.Data.ORMapper;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Flow;
using TorveNor.Design.Flow.Mapping;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Services.DatabaseIntegration.DefinitionServices;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Data.DataTypes;
using TorveNor.Utilities.validation.Rules;
using TorveNor.Utilities;
using TorveNor.Data.ORMapper.DatabaseDrivers;
using TorveNor.Design.DataStructure;

namespace TorveNor.ServiceLayer.Services.DatabaseIntegration.FlowSteps
{
	[Writable]
	public abstract class BaseTableStep : BaseDatabaseStep, IExportable
	{
        /// <summary>
        /// No code here clears these caches, so they keep the first resolved values for the
        /// object's lifetime.
        /// </summary>
        private IORMDatabaseInterface driver;
		private DatabaseData databaseData;
		private DatabaseTableDefinition tableDefinition;
		private DecisionsType dynamicTableType;
		
		[WritableValue]
		protected string tableDefinitionId;

        protected BaseTableStep()
        {
        }

        protected BaseTableStep(string tableDefinitionId)
		{
			this.tableDefinitionId = tableDefinitionId;
		}

        protected IDatabaseServer GetServer()
        {
            if (String.IsNullOrEmpty(tableDefinitionId))
                return null;
            
            // The server is looked up by the table's EntityFolderID, the same folder id that is
            // used for the database record and the driver.
            return DatabaseDefinitionsHelper.GetServer(TableDefinition.EntityFolderID);
        }

        protected DatabaseTableDefinition TableDefinition
		{
			get
			{
				if (String.IsNullOrEmpty(tableDefinitionId))
                    return null;

                // Only a non-null result is kept, so a missing definition is fetched again on each
                // access.
                if (tableDefinition == null)
                {
                    ORM<DatabaseTableDefinition> orm = new ORM<DatabaseTableDefinition>();
                    tableDefinition = (DatabaseTableDefinition)orm.Fetch(typeof(DatabaseTableDefinition), tableDefinitionId);
                }
				return tableDefinition;
			}
		}

		protected DecisionsType DynamicTableType
		{
			get 
			{
                // The type name is looked up by table definition id and then resolved to a type. A
                // null name or type leaves the cache empty, so the lookup repeats next time.
                if (dynamicTableType == null)
                {
                    string dynamicTableTypeFullName = DatabaseDataService.Instance.GetDynamicTypeName(UserContextHolder.GetCurrent(), tableDefinitionId);
                    if (dynamicTableTypeFullName != null)
                        dynamicTableType = TorveNor.Design.DataStructure.DataStructureService.Instance.GetDecisionsTypeByFullName(UserContextHolder.GetCurrent(), dynamicTableTypeFullName);
                }
				return dynamicTableType;
			}
		}

        protected IORMDatabaseInterface DatabaseDriver
		{
			get 
			{
                if (driver == null)
                { 
                    // Resolved from the table's folder id, so it needs the table definition to
                    // exist.
                    driver = DatabaseDataService.Instance.GetDriver(UserContextHolder.GetCurrent(), TableDefinition.EntityFolderID);
                }
				return driver;
			}
		}

		protected override AbstractDatabaseDefinition DatabaseObjectDefinition => TableDefinition;

		protected override DatabaseData CurrentDatabaseData
		{
			get
			{
				// Without a definition there is no folder id to look up, so null is returned.
				if (TableDefinition == null)
					return null;

				if (databaseData == null)
				{
                    databaseData = DatabaseDataService.Instance.GetDataBaseData(UserContextHolder.GetCurrent(), TableDefinition.EntityFolderID);
                }
				return databaseData;
			}
		}

        protected DataDescription[] GetAllKeys()
        {
            if (String.IsNullOrEmpty(tableDefinitionId))
                return new DataDescription[0];

            List<DataDescription> Keys = new List<DataDescription>();
            foreach (ServiceLayer.Services.DatabaseIntegration.IntegrationDefinitions.ParameterDefinition param in TableDefinition.Fields)
            {
                // Keys come out in field order, and a key name with no matching field is skipped.
                if (TableDefinition.Keys.Contains(param.Name))
                    Keys.Add(new DataDescription(new QuameVex(DatabaseDriver.ConvertDBTypeToNetType(param.DBTypeName)), param.Name));
            }
            return Keys.ToArray();
        }

        protected ServiceLayer.Services.DatabaseIntegration.IntegrationDefinitions.ParameterDefinition[] GetFieldKeys()
        {
            if (String.IsNullOrEmpty(tableDefinitionId))
                return new ServiceLayer.Services.DatabaseIntegration.IntegrationDefinitions.ParameterDefinition[0];
            
            // A null or empty key list yields an empty array without scanning the fields.
            if ( TableDefinition.Keys == null || TableDefinition.Keys.Length == 0)
                return new ServiceLayer.Services.DatabaseIntegration.IntegrationDefinitions.ParameterDefinition[0];
            
            ServiceLayer.Services.DatabaseIntegration.IntegrationDefinitions.ParameterDefinition[] Keys = TableDefinition.Fields
                    .Where(f => TableDefinition.Keys.Contains(f.Name))
                    .ToArray();

            return Keys;
        }

		public override ValidationIssue[] GetValidationIssues()
		{
            List<ValidationIssue> validationIssues = new List<ValidationIssue>();
            validationIssues.AddRange(base.GetValidationIssues());

            if (this.TableDefinition == null)
				validationIssues.Add(new ValidationIssue("The TableDefinition does not exist"));

            // The dynamic type is checked only when the table exists, so a missing table gives one
            // issue rather than two.
            if (this.TableDefinition != null && this.DynamicTableType == null)
                validationIssues.Add(new ValidationIssue("The Dynamic Type does not exist"));
            return validationIssues.ToArray();
		}

		public IORMEntity[] GetExportEntities(IORMEntity[] entities)
		{
			if (this.TableDefinition != null)
			{
				// Returns the definition only when the caller's list does not already contain it,
				// so several steps on the same table export it once.
				if ( ! entities.Contains(this.TableDefinition))
				{
					return new IORMEntity[] { this.TableDefinition };
				}
			}
			return new IORMEntity[0];
		}
	}
}
