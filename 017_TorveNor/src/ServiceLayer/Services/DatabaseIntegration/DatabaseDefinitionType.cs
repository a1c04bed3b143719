/*
 * Persists a link between a database definition, held by id, and the full name of a data structure
 * type, along with who created and last changed it and when. Validation requires both link fields.
 * AfterRead snapshots the loaded values, and BeforeSave compares against that snapshot to decide
 * whether to refresh the modified user and date. AfterSave looks up the definition by trying four
 * definition types in turn, then records that definition's export dependencies. Reading
 * ModifiedDate when it was never set backfills it from a dependent entity or a fixed fallback, and
 * saves the entity.
 */
using TorveNor;
using TorveNor.Data.ORMapper;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.DataStructure;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Utilities;
using RenroNix;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;

namespace TorveNor.ServiceLayer.Services.DatabaseIntegration
{
    /// <summary>
    /// Adds an index named definitionIdINDEX over the definition_id column, which is what AfterSave
    /// and lookups key on.
    /// </summary>
    [ORMEntity]
    [ORMTableIndex("definitionIdINDEX", new string[] { "definition_id" }, false)]
    [DataContract]
    [Writable]
    [Exportable]
    public class DatabaseDefinitionType : BaseORMEntityWithLogicalDelete, IValidationSource, IORMEntityWithChangeDates
    {
        [ORMPrimaryKeyField]
        private string id;

        [ORMField(typeof(KeyFieldConverter))]
        private string definitionId;

        [ORMField]
        private string definitionTypeFullName;

        [ORMField]
        private DateTime? _createdOnDate;

        [ORMField]
        private DateTime? _modifiedDate;

        [ORMField]
        private string _createdBy;

        [ORMField]
        private string _modifiedBy;

        // These snapshot fields have no ORMField attribute, so they are not persisted; AfterRead
        // fills them and BeforeSave compares against them.
        private string read_definitionId;
        private string read_definitionTypeFullName;

        public DatabaseDefinitionType()
        {
        }

        // Sets only the type name, so DefinitionId must still be assigned before
        // GetValidationIssues returns no issues.
        public DatabaseDefinitionType(string definitionTypeFullName)
        {
            this.DefinitionTypeFullName = definitionTypeFullName;
        }

        [WritableValue]
        [DataMember]
        public string Id
        {
            get
            {
                return id;
            }
            set
            {
                id = value;
            }
        }

        [WritableValue]
        [DataMember]
        public string DefinitionId
        {
            get
            {
                return definitionId;
            }
            set
            {
                definitionId = value;
            }
        }

        [WritableValue]
        [DataMember]
        public string DefinitionTypeFullName
        {
            get
            {
                return definitionTypeFullName;
            }
            set
            {
                definitionTypeFullName = value;
            }
        }

        // Returns zero, one or two fatal issues, one for each required field that is null or
        // empty.
        public ValidationIssue[] GetValidationIssues()
        {
            List<ValidationIssue> issues = new List<ValidationIssue>();
            if (string.IsNullOrEmpty(DefinitionId))
                issues.Add(new ValidationIssue(this, "DefinitionId can't be null!", "DefinitionId can't be null!", BreakLevel.Fatal, "DefinitionId"));
            if (string.IsNullOrEmpty(DefinitionTypeFullName))
                issues.Add(new ValidationIssue(this, "DefinitionTypeFullName can't be null!", "DefinitionTypeFullName can't be null!", BreakLevel.Fatal, "DefinitionTypeFullName"));
            return issues.ToArray();
        }

        // An unset creation date reads as a fixed fallback without being stored; BeforeSave fills
        // the real value on the first save.
        public DateTime CreatedOnDate
        {
            get
            {
                if (!_createdOnDate.HasValue)
                    return new DateTime(2016, 1, 1);
                return _createdOnDate.Value;
            }
            set
            {
                _createdOnDate = value;
            }
        }


        public DateTime ModifiedDate
        {
            get
            {
                if (!_modifiedDate.HasValue)
                {
                    var thisType = GetType().FullName;
                    var key = GetPrimaryKeyValue(false);
                    // An unsaved entity has no key and no dependencies, so the fallback date is
                    // returned without storing anything.
                    if (key == null)
                    {
                        return new DateTime(2016, 1, 1);
                    }

                    // Each dependency pointing at this entity is tried in order. The first whose
                    // source type resolves and whose fetched entity implements
                    // IORMEntityWithChangeDates supplies the date, and the loop stops there.
                    foreach (ModuleResourceDependency toEntity in ModuleResourceDependency.GetDependenciesToObject(thisType, key))
                    {
                        // A source type name that cannot be resolved is skipped rather than
                        // failing the read.
                        Type typeFromFullName = TypeUtilities.FindTypeByFullName(toEntity.FromEntityType, true);
                        if (typeFromFullName != null)
                        {
                            DynamicORM orm = new DynamicORM();
                            var dependantEntity = orm.Fetch(typeFromFullName, toEntity.FromEntityId, false, false);
                            if (dependantEntity is IORMEntityWithChangeDates)
                            {
                                _modifiedDate = (dependantEntity as IORMEntityWithChangeDates).ModifiedDate;
                                // Store runs the save hooks, so BeforeSave's change check decides
                                // whether this backfilled date is kept or replaced with the
                                // current time.
                                this.Store();
                                break;
                            }
                        }
                    }
                    // When no dependent supplied a date, the fallback is stored so later reads
                    // skip the dependency lookup.
                    if (!_modifiedDate.HasValue)
                    {
                        _modifiedDate = new DateTime(2016, 1, 1);
                        this.Store();
                    }
                }
                return _modifiedDate.Value;
            }
            set
            {
                _modifiedDate = value;
            }
        }
        public string CreatedBy
        {
            get
            {
                return _createdBy;
            }
            set
            {
                _createdBy = value;
            }
        }
        public string ModifiedBy
        {
            get
            {
                return _modifiedBy;
            }
            set
            {
                _modifiedBy = value;
            }
        }

        public override void BeforeSave()
        {
            base.BeforeSave();
            if (string.IsNullOrEmpty(CreatedBy))
            {
                // Stays null when there is no current user context or account, because of the
                // null-conditional chain.
                CreatedBy = UserContextHolder.GetCurrent()?.GetAccount()?.EmailAddress;
            }
            if (!_createdOnDate.HasValue)
            {
                _createdOnDate = DateUtilities.Now();
            }
            // The record counts as changed when it is new, when the read snapshot is incomplete,
            // or when either linked field differs from the snapshot.
            bool isRecordUpdated = false;

            // Check if record is updated
            if (this.IsNew())
            {
                isRecordUpdated = true;
            }
            else if (string.IsNullOrEmpty(read_definitionTypeFullName) || string.IsNullOrEmpty(read_definitionId))
            {
                isRecordUpdated = true;
            }
            else if (!read_definitionId.Equals(definitionId) || !read_definitionTypeFullName.Equals(definitionTypeFullName))
            {
                isRecordUpdated = true;
            }
            // ModifiedBy is also filled when it is empty on an unchanged record, but ModifiedDate
            // moves only on a real change.
            if (isRecordUpdated || string.IsNullOrEmpty(ModifiedBy))
            {
                _modifiedBy = UserContextHolder.GetCurrent()?.GetAccount()?.EmailAddress;
            }
            if (isRecordUpdated)
            {
                _modifiedDate = DateUtilities.Now();
            }
        }

        /// <summary>
        /// The following code is for dependency identification
        /// </summary>
        public override void AfterSave()
        {
            base.AfterSave();
            if (!string.IsNullOrEmpty(this.DefinitionTypeFullName) && !string.IsNullOrEmpty(this.DefinitionId))
            {
                // The data structure is used only as a gate: dependencies are recorded only when
                // the type name resolves to an IExportable structure.
                var dataStructure = DataStructureService.GetDataStructureByName(this.DefinitionTypeFullName) as IExportable;
                DynamicORM orm = new DynamicORM();
                // The same id is probed as a query, then a table, then a view, then a stored
                // procedure definition. The first match wins, so an id present in two types
                // resolves to the earlier one.
                var definition = orm.Fetch(typeof(DatabaseQueryDefinition), definitionId, false, false) as AbstractDatabaseDefinition;
                if (definition == null)
                {
                    definition = orm.Fetch(typeof(DatabaseTableDefinition), definitionId, false, false) as AbstractDatabaseDefinition;
                }
                if (definition == null)
                {
                    definition = orm.Fetch(typeof(DatabaseViewDefinition), definitionId, false, false) as AbstractDatabaseDefinition;
                }
                if (definition == null)
                {
                    definition = orm.Fetch(typeof(DatabaseStoredProcedureDefinition), definitionId, false, false) as AbstractDatabaseDefinition;
                }
                if (dataStructure != null && definition != null)
                {
                    // A null result from GetExportEntities is replaced with an empty array before
                    // it is passed on.
                    ModuleResourceDependency.SetDependenciesForEntity(definition, definition.GetExportEntities(new IORMEntity[] { }) ?? new IORMEntity[] { });
                }
            }
        }

        // The snapshot is taken after the base read so it holds the loaded values that BeforeSave
        // will compare against.
        public override void AfterRead()
        {
            base.AfterRead();
            read_definitionId = definitionId;
            read_definitionTypeFullName = definitionTypeFullName;
        }
    }
}
