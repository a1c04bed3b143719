/*
 * Base class for flow steps that work on one database table definition, identified only by the
 * stored tableDefinitionId. The definition is fetched through the ORM on first use and cached. The
 * generated type for its rows is looked up through the data services and cached the same way. Both
 * feed the read-only designer properties, the key helpers used by subclasses, and validation,
 * which reports a missing definition or type.
 */
using TorveNor.Data.ORMapper;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.DataStructure;
using TorveNor.Design.Flow;
using TorveNor.Design.Flow.CoreSteps;
using TorveNor.Design.Flow.Mapping;
using TorveNor.Design.Properties;
using TorveNor.Design.Properties.Attributes;
using TorveNor.ServiceLayer.Services.DatabaseIntegration.DefinitionServices;
using TorveNor.ServiceLayer.Services.DatabaseIntegration.IntegrationDefinitions;
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.ServiceLayer.Utilities;
using System;
using System.Collections.Generic;
using System.Linq;

namespace TorveNor.ServiceLayer.Services.DatabaseIntegration.FlowSteps
{
    [Writable]
    public abstract class BaseTableStep<T> : BaseDatabaseStep
        where T : BaseDatabaseTableDefinition
    {
        /// <summary>
        /// Only this id is marked WritableValue here; the definition and dynamic type fields are
        /// rebuilt from it on demand.
        /// </summary>
        [WritableValue]
        protected string tableDefinitionId;

        /// <summary>
        /// Filled only by the TableDefinition getter. It stays null until that getter runs or when
        /// the fetch finds nothing.
        /// </summary>
        private T tableDefinition;

        protected BaseTableStep() {}

        protected BaseTableStep(string tableDefinitionId)
        {
            this.tableDefinitionId = tableDefinitionId;
        }

        [PropertyClassification( 0, "Table Name", "Database Information" )]
        [ReadonlyEditor]
        public string TableName
        {
            get
            {
                // Reads the cached field rather than the TableDefinition property, so this shows
                // the placeholder until something else has loaded the definition.
                if (tableDefinition == null) return "Table not Found";
                return tableDefinition.TableName;
            }
            // Left empty so the editor can bind a setter; assigned values are ignored.
            set
            {
            }
        }

        [PropertyClassification(1, "Connection Name", "Database Information")]
        [ReadonlyEditor]
        public string DBConnectionName
        {
            get
            {
                if (tableDefinition == null) return "DB Connection not Found";
                return tableDefinition.DatabaseName;
            }
            set
            {
            }
        }

        protected T TableDefinition
        {
            get
            {
                // Without an id there is nothing to fetch, so this returns null without querying
                // or logging.
                if (String.IsNullOrEmpty(tableDefinitionId))
                    return null;
                // A failed fetch leaves the cache null, so every later access fetches again and
                // logs another warning.
                if (this.tableDefinition == null)
                {
                    ORM<T> orm = new ORM<T>();
                    tableDefinition = (T)orm.Fetch(typeof(T), tableDefinitionId, false, false);
                }

                if (tableDefinition == null)
                {
                    Log log = new Log("Flow Engine");
                    log.Warn("Could not load definition " + tableDefinitionId);
                }
                return this.tableDefinition;
            }
        }

        /// <summary>
        /// Cache for DynamicTableType; a null type name leaves it null, so the lookup repeats on
        /// the next access.
        /// </summary>
        private DecisionsType dynamicTableType;

        protected DecisionsType DynamicTableType
        {
            get
            {
                if (dynamicTableType == null)
                {
                    string typeName = DatabaseDataService.Instance.GetDynamicTypeName(UserContextHolder.GetCurrent(), tableDefinitionId);
                    if (typeName != null)
                        dynamicTableType = DataStructureService.Instance.GetDecisionsTypeByFullName(UserContextHolder.GetCurrent(), typeName);
                }
                return dynamicTableType;
            }
        }

        /// <summary>
        /// Builds one DataDescription per field whose name is listed in Keys, in Fields order. The
        /// .NET type is converted from the field's DB type name by the driver, and an empty id
        /// gives an empty array.
        /// </summary>
        protected DataDescription[] GetAllKeys()
        {
            if (String.IsNullOrEmpty(tableDefinitionId))
                return new DataDescription[] { };
            List<DataDescription> keys = new List<DataDescription>();
            foreach (ParameterDefinition field in this.TableDefinition.Fields)
            {
                if (this.TableDefinition.Keys.Contains(field.Name))
                {
                    keys.Add(new DataDescription(new QuameVex(DatabaseDriver.ConvertDBTypeToNetType(field.DBTypeName)), field.Name, false, false, false));
                }
            }
            return keys.ToArray();
        }

        /// <summary>
        /// Same key selection as GetAllKeys, but returns the field definitions themselves. A null
        /// or empty Keys array gives an empty result.
        /// </summary>
        protected ParameterDefinition[] GetFieldKeys()
        {
            if (String.IsNullOrEmpty(tableDefinitionId))
                return new ParameterDefinition[] { };

            if (TableDefinition.Keys == null || TableDefinition.Keys.Length == 0)
                return new ParameterDefinition[] { };

            return TableDefinition.Fields.Where( (f) => TableDefinition.Keys.Contains(f.Name)).ToArray();
        }

        public override ValidationIssue[] GetValidationIssues()
        {
            List<ValidationIssue> issues = new List<ValidationIssue>();
            issues.AddRange(base.GetValidationIssues());
            if (TableDefinition == null)
                issues.Add(new ValidationIssue("The TableDefinition does not exist"));
            // Checked only when the definition exists, so at most one of these two issues is
            // reported.
            if (TableDefinition != null && DynamicTableType == null)
                issues.Add(new ValidationIssue("The Dynamic Type does not exist"));

            return issues.ToArray();
        }

        /// <summary>
        /// Lets the base database step work against this table definition.
        /// </summary>
        protected override AbstractDatabaseDefinition DatabaseObjectDefinition => TableDefinition;
    }
}
