/*
 * Backs an editor for adding or editing a relationship between two tables or views of one
 * database, where each side picks a table and up to three fields. The table list is loaded lazily
 * by database id and keyed by entity name, and each side's field list is cached until that side's
 * table changes. Changing a table clears that side's three field selections and raises change
 * events for them, so listeners to PropertyChanged can drop stale choices. GetValidationIssues
 * checks name uniqueness for new relationships and that the optional field pairs are filled on
 * both sides, and Store saves what GetDefinition builds.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading;
using TorveNor.Data.ORMapper;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Flow.Mapping;
using TorveNor.Design.Properties;
using TorveNor.Design.Properties.Attributes;
using TorveNor.ServiceLayer.Services.ConfigurationStorage;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Services.ContextData;
using TorveNor.ServiceLayer.Services.DatabaseIntegration;
using TorveNor.ServiceLayer.Services.DatabaseIntegration.DefinitionServices;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Utilities;
namespace TorveNor.ServiceLayer.Services.DatabaseIntegration.IntegrationDefinitions
{
    [ValidationRules]
    [CategoryClassification(0, new string[] { "Relationship Information" })]
    [CategoryClassification(1, new string[] { "From" })]
    [CategoryClassification(2, new string[] { "To" })]
    public class AddEditTableRelationship : IValidationSource, INotifyPropertyChanged
    {
        private Log log = new Log("AddTableRelationship");
        // True only for the database-id constructor; the editing constructor clears it, which
        // turns off the duplicate-name check and makes Store keep the stored definition id.
        private bool isNew = true;
        private string databaseId;
        private string definitionId;
        private string nameDefinition;
        private string fromTable;
        private string fromField;
        private string fromField1;
        private string fromField2;
        private string toTable;
        private string toField;
        private string toField1;
        private string toField2;
        // Set only while a table setter clears its fields, so the field setters raise change
        // events even when the value is already empty; at other times they fire only on a real
        // change.
        private bool shouldUpdateField = false;
        // Built on the first read of TableList from the tables and views of databaseId, keyed by
        // entity name, and rebuilt whenever it is empty.
        private Dictionary<string, BaseDatabaseTableDefinition> tableList = null;
        // Cached sorted field names for each side, set back to null when that side's table changes
        // so the next read reloads them.
        private string[] tableFromFields;
        private string[] tableToFields;

        // Starts a new relationship in the given database; every selection stays null until set.
        public AddEditTableRelationship(string databaseId)
        {
            this.databaseId = databaseId;
        }

        // Loads an existing definition for editing; a null definition throws
        // ArgumentNullException.
        public AddEditTableRelationship(TableRelationshipDefinition definition)
        {
            if (definition == null)
            {
                throw new ArgumentNullException("definition");
            }
            else
            {
                isNew = false;
                definitionId = definition.DefinitionId;
                NameDefinition = definition.EntityName;
                // databaseId must be assigned before the first TableList read below, because that
                // read loads the tables for this id.
                databaseId = definition.EntityFolderID;

                // Table ids are mapped back to names by scanning the loaded tables. When no id
                // matches, FirstOrDefault yields a default KeyValuePair whose Value is null, so
                // FromTable stays unset instead of throwing.
                BaseDatabaseTableDefinition fromTable = TableList.Where(t => String.Equals(t.Value.DefinitionId, definition.FromTableId)).FirstOrDefault().Value;
                if (fromTable != null)
                {
                    // The table is set before its fields because the FromTable setter empties all
                    // three From fields, so assigning the fields first would lose them.
                    FromTable = fromTable.EntityName;
                }
                FromField = definition.FromField;
                FromField1 = definition.FromField1;
                // Written to the backing field, so unlike the other fields no FromField2 change
                // event is raised here.
                this.fromField2 = definition.FromField2;

                BaseDatabaseTableDefinition toTable = TableList.Where(t => String.Equals(t.Value.DefinitionId, definition.ToTableId)).FirstOrDefault().Value;
                if (toTable != null)
                {
                    ToTable = toTable.EntityName;
                }
                ToField = definition.ToField;
                ToField1 = definition.ToField1;
                ToField2 = definition.ToField2;
            }
        }

        
        [PropertyClassification(new string[] { "Relationship Information" }, "Relationship Name", 0)]
        [RequiredProperty("Relationship name is required")]
        public string NameDefinition
        {
            get
            {
                return nameDefinition;
            }
            set
            {
                if (nameDefinition != value)
                {
                    nameDefinition = value;
                    OnPropertyChanged("NameDefinition");
                }
            }
        }

        [PropertyClassification(new string[] { "From" }, "Table", 0)]
        [SelectStringEditor("Tables", SelectStringEditorType.DropdownList, true)]
        [RequiredProperty("Table is required")]
        public string FromTable
        {
            get
            {
                return fromTable;
            }
            set
            {
                // The fields and cached list are reset only on an actual change; setting the same
                // table again keeps the current selections.
                if (fromTable != value)
                {
                    fromTable = value;
                    OnPropertyChanged("FromTable");

                    tableFromFields = null;
                    // Example: FromTable changes from Orders to Customers while FromField1 is
                    // already empty; with this flag set, FromField1 still raises its change event,
                    // so a bound editor refreshes every From field.
                    shouldUpdateField = true;
                    FromField = string.Empty;
                    FromField1 = string.Empty;
                    FromField2 = string.Empty;
                    shouldUpdateField = false;
                }
            }
        }

        
        [PropertyClassification(new string[] { "From" }, "Field1", 1)]
        [SelectStringEditor("TableFromFields", SelectStringEditorType.DropdownList, true)]
        [RequiredProperty("Field is required")]
        public string FromField
        {
            get
            {
                return fromField;
            }
            set
            {
                // A change event fires when the value differs, or while a table change is clearing
                // the fields.
                if (fromField != value || shouldUpdateField)
                {
                    fromField = value;
                    OnPropertyChanged("FromField");
                }
            }
        }

        [SelectStringEditor("TableFromFields", SelectStringEditorType.DropdownList, true)]
        [PropertyClassification(new string[] { "From" }, "Field2", 2)]
        public string FromField1
        {
            get
            {
                return fromField1;
            }
            set
            {
                if (fromField1 != value || shouldUpdateField)
                {
                    fromField1 = value;
                    OnPropertyChanged("FromField1");
                }
            }
        }


        [PropertyClassification(new string[] { "From" }, "Field3", 2)]
        [SelectStringEditor("TableFromFields", SelectStringEditorType.DropdownList, true)]
        public string FromField2
        {
            get
            {
                return fromField2;
            }
            set
            {
                if (fromField2 != value || shouldUpdateField)
                {
                    fromField2 = value;
                    OnPropertyChanged("FromField2");
                }
            }
        }

        [PropertyClassification(new string[] { "To" }, "Table", 0)]
        [SelectStringEditor("Tables", SelectStringEditorType.DropdownList, true)]
        [RequiredProperty("Table is required")]
        public string ToTable
        {
            get
            {
                return toTable;
            }
            set
            {
                // Same reset as FromTable for the To side: the cached field list is dropped and
                // the three To fields are cleared with forced change events.
                if (toTable != value)
                {
                    toTable = value;
                    OnPropertyChanged("ToTable");

                    tableToFields = null;
                    shouldUpdateField = true;
                    ToField = string.Empty;
                    ToField1 = string.Empty;
                    ToField2 = string.Empty;
                    shouldUpdateField = false;
                }
            }
        }

        [PropertyClassification(new string[] { "To" }, "Field1", 1)]
        [SelectStringEditor("TableToFields", SelectStringEditorType.DropdownList, true)]
        [RequiredProperty("Field is required")]
        public string ToField
        {
            get
            {
                return toField;
            }
            set
            {
                if (toField != value || shouldUpdateField)
                {
                    toField = value;
                    OnPropertyChanged("ToField");
                }
            }
        }

        [PropertyClassification(new string[] { "To" }, "Field2", 2)]
        [SelectStringEditor("TableToFields", SelectStringEditorType.DropdownList, true)]
        
        public string ToField1
        {
            get
            {
                return toField1;
            }
            set
            {
                if (toField1 != value || shouldUpdateField)
                {
                    toField1 = value;
                    OnPropertyChanged("ToField1");
                }
            }
        }

        [PropertyClassification(new string[] { "To" }, "Field3", 3)]
        [SelectStringEditor("TableToFields", SelectStringEditorType.DropdownList, true)]
        public string ToField2
        {
            get
            {
                return toField2;
            }
            set
            {
                if (toField2 != value || shouldUpdateField)
                {
                    toField2 = value;
                    OnPropertyChanged("ToField2");
                }
            }
        }

        [PropertyHidden]
        [WritableValue]
        public string[] TableFromFields
        {
            get
            {
                // The cached list is reused unless ArrayUtilities.IsEmpty reports it empty; a
                // table change sets it to null so it is rebuilt.
                if (!ArrayUtilities.IsEmpty(tableFromFields))
                {
                    return tableFromFields;
                }
                else if (string.IsNullOrEmpty(fromTable) || TableList == null || TableList.Count == 0)
                {
                    tableFromFields = new string[] { };
                    return tableFromFields;
                }
                else
                {
                    BaseDatabaseTableDefinition currentTable;
                    // When the table name is not in TableList, tableFromFields is still null here
                    // and an empty list is returned below.
                    if (TableList.TryGetValue(fromTable, out currentTable))
                    {
                        // Field names of the matching table or view, sorted alphabetically.
                        tableFromFields = currentTable.Fields.Select(f => f.Name).OrderBy(f => f).ToArray();
                    }

                    // Substitutes an empty array when the table name was not found, so callers get
                    // an empty list rather than null.
                    tableFromFields = (tableFromFields ?? new string[] { }).OrderBy(a => a).ToArray();
                    return tableFromFields;
                }
            }
        }

        [PropertyHidden]
        [WritableValue]
        public string[] TableToFields
        {
            get
            {
                if (!ArrayUtilities.IsEmpty(tableToFields))
                {
                    return tableToFields;
                }
                else if (string.IsNullOrEmpty(toTable) || TableList == null || TableList.Count == 0)
                {
                    tableToFields = new string[] { };
                    return tableToFields;
                }
                else
                {
                    BaseDatabaseTableDefinition currentTable;
                    // Same lookup as TableFromFields but for ToTable; an unknown table name yields
                    // an empty list.
                    if(TableList.TryGetValue(toTable, out currentTable))
                    {
                        tableToFields = currentTable.Fields.Select(f => f.Name).OrderBy(f => f).ToArray();
                    }

                    tableToFields = (tableToFields ?? new string[] { }).OrderBy(a => a).ToArray();
                    return tableToFields;
                }
            }
        }
        
        [PropertyHidden]
        public Dictionary<string, BaseDatabaseTableDefinition> TableList
        {
            get
            {
                // Reloads when the cache is null or empty, so a database with no tables or views
                // is queried again on each read.
                if (tableList == null || tableList.Count == 0)
                {
                    tableList = new Dictionary<string, BaseDatabaseTableDefinition>();
                    // Tables are loaded for databaseId under the current user's context, while the
                    // duplicate-name check in GetValidationIssues uses a SystemUserContext.
                    DatabaseTableDefinition[] localTables = DatabaseTableDefinitionService.Instance.GetTables(UserContextHolder.GetCurrent(), databaseId);
                    foreach (DatabaseTableDefinition table in localTables)
                    {
                        // Dictionary.Add throws ArgumentException on a repeated key, so two
                        // entries with the same entity name, such as a view named like a table,
                        // stop the load.
                        tableList.Add(table.EntityName, table);
                    }

                    DatabaseViewDefinition[] localViews = DatabaseViewDefinitionService.Instance.GetByFolderID(UserContextHolder.GetCurrent(), databaseId);
                    foreach (DatabaseViewDefinition view in localViews)
                    {
                        tableList.Add(view.EntityName, view);
                    }
                }

                return tableList;
            }
        }

        [PropertyHidden]
        [WritableValue]
        public string[] Tables
        {
            get
            {
                // Sorted table and view names offered for both table choices; empty when nothing
                // is loaded.
                return TableList.Count == 0 ? new string[] { } : TableList.Keys.Select(k => k).OrderBy(k => k).ToArray();
            }
        }

        public TableRelationshipDefinition GetDefinition()
        {
            // Only a null name returns null; an empty name still builds a definition. Both table
            // names must be keys of TableList: a name that is not found throws
            // KeyNotFoundException and a null one throws ArgumentNullException.
            if (NameDefinition != null)
            {
                return new TableRelationshipDefinition
                {
                    EntityFolderID = databaseId,
                    EntityName = NameDefinition,
                    FromTableId = TableList[FromTable].DefinitionId,
                    FromField = FromField,
                    ToTableId = TableList[ToTable].DefinitionId,
                    ToField = ToField,
                    FromField1 = FromField1,
                    ToField1 = ToField1,
                    FromField2 = FromField2,
                    ToField2 = ToField2,
                };
            }

            return null;
        }

        // Saves the edited relationship: a new definition when adding, the stored one (same id)
        // when editing.
        public void Store()
        {
            TableRelationshipDefinition definition = GetDefinition();
            if (definition == null)
                return;
            if (!isNew)
                definition.DefinitionId = definitionId;
            definition.Store();
        }

        public ValidationIssue[] GetValidationIssues()
        {
            List<ValidationIssue> issues = new List<ValidationIssue>();

            // The name check runs only for new relationships, so renaming an existing one to a
            // taken name is not reported here.
            if (isNew)
            {
                if (!string.IsNullOrEmpty(NameDefinition))
                {
                    if (TableRelationshipService.Instance.ExistsRelationship(new SystemUserContext(), databaseId, NameDefinition))
                        issues.Add(new ValidationIssue(this, "The Relationship Definition with the same name already exist", "The Relationship Definition with the same name already exist", BreakLevel.Fatal, "NameDefinition"));
                }
            }

            // The second and third field pairs are optional but must be filled on both sides or on
            // neither. The messages say Field2 and Field3 because FromField1 and FromField2 are
            // displayed under those labels. Example: FromField1 set to Id with ToField1 empty
            // gives one fatal issue on ToField1.
            if (!string.IsNullOrEmpty(FromField1) && string.IsNullOrEmpty(ToField1))
            {
                issues.Add(new ValidationIssue(this, "The Field2 is not specified", "The Field2 is not specified", BreakLevel.Fatal, "ToField1"));
            }

            if (string.IsNullOrEmpty(FromField1) && !string.IsNullOrEmpty(ToField1))
            {
                issues.Add(new ValidationIssue(this, "The Field2 is not specified", "The Field2 is not specified", BreakLevel.Fatal, "FromField1"));
            }

            // Same both-or-neither rule for the third pair; each issue names the property on the
            // empty side.
            if ((!string.IsNullOrEmpty(FromField2))
                && string.IsNullOrEmpty(ToField2))
            {
                issues.Add(new ValidationIssue(this, "The Field3 is not specified", "The Field3 is not specified", BreakLevel.Fatal, "ToField2"));
            }


            if ((string.IsNullOrEmpty(FromField2))
                && !string.IsNullOrEmpty(ToField2))
            {
                issues.Add(new ValidationIssue(this, "The Field3 is not specified", "The Field3 is not specified", BreakLevel.Fatal, "FromField2"));
            }

            return issues.ToArray();
        }

        // Backing delegate for PropertyChanged, replaced only through the accessors below and
        // invoked by OnPropertyChanged.
        private PropertyChangedEventHandler propertyChangedHandler;
        public event PropertyChangedEventHandler PropertyChanged
        {
            // Subscribes without a lock: the combined delegate is swapped in with
            // Interlocked.CompareExchange, and the loop retries if another thread replaced the
            // handler between the read and the swap.
            add
            {
                PropertyChangedEventHandler original, current;
                do
                {
                    original = propertyChangedHandler;
                    current = (PropertyChangedEventHandler)Delegate.Combine(original, value);
                }
                while (original != Interlocked.CompareExchange(ref propertyChangedHandler, current, original));
            }
            // Same compare-and-swap loop for removal; removing a handler that was never added
            // leaves the delegate unchanged.
            remove
            {
                PropertyChangedEventHandler original, current;
                do
                {
                    original = propertyChangedHandler;
                    current = (PropertyChangedEventHandler)Delegate.Remove(original, value);
                }
                while (original != Interlocked.CompareExchange(ref propertyChangedHandler, current, original));
            }
        }
        // Raises PropertyChanged with this object as sender, and does nothing when no handler is
        // attached.
        protected virtual void OnPropertyChanged(string propertyName)
        {
            if (this.propertyChangedHandler != null)
                this.propertyChangedHandler(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
