/*
 * Report filter source for one integrated table definition of type T inside an external database.
 * The table is fetched lazily by TableId. Apply turns it into the statement's primary table with
 * every defined field, and ReportFields describes the same fields with .NET types and converters
 * chosen by the database driver. Equality uses the table's entity name and folder. When the table
 * defines an override action context, GetEntities and GetKeyFields tie each result row to an
 * entity through one key column.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using TorveNor.Data.ORMapper;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Properties;
using TorveNor.ServiceLayer.Services.DatabaseIntegration;
using TorveNor.ServiceLayer.Services.DatabaseIntegration.IntegrationDefinitions;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Utilities;

namespace TorveNor.Design.Report.Service.FilterFactory
{
    [Writable]
    public class IntegratedDataSource<T> : BaseIntegratedDataSource, ISpecifiedCategoryReportFilter, IReportFilterActionProvider, IExportable where T : BaseDatabaseTableDefinition
    {
        private T table;
        private string tableId;

        [PropertyHidden]
        private ReportFieldData[] reportFields = null;

        public IntegratedDataSource()
        {
        }

        public IntegratedDataSource(T table, DatabaseData database) : base(database)
        {
            this.table = table;
            this.tableId = table.DefinitionId;
        }

        public IntegratedDataSource(string tableId, string databaseId) : base(databaseId)
        {
            this.tableId = tableId;
        }

        public override void Apply(CompositeSelectStatement statement)
        {
            if ( Table == null )
                return;

            // Fields are added in Table.Fields order, each with its column's quoting flag.
            statement.PrimaryTable =
                new CompositeSelectStatement.TableDefinition(Table.TableName)
                {
                    IsQuoted = Table.IsTableNameQuoted
                };
            statement.PrimaryTable.SchemaName = Table.SchemaName;

            CompositeSelectStatement.FieldDefinitionCollection fields = statement.PrimaryTable.Fields;
            foreach (ParameterDefinition f in Table.Fields)
            {
                fields.Add(
                    new CompositeSelectStatement.FieldDefinition(f.Name, false) {IsQuoted = f.IsQuoted});
            }
        }

        /// <summary>
        /// Applies only to a statement with no primary table yet, so once Apply has set one, this
        /// and any other such source stop applying.
        /// </summary>
        public override bool FilterApplies(CompositeSelectStatement jSelect)
        {
            return jSelect.PrimaryTable == null;
        }

        [PropertyHidden]
        public override ReportFieldData[] ReportFields
        {
            get
            {
                if (reportFields == null)
                {
                    var reportFieldsList = new List<ReportFieldData>();
                    if (Table == null)
                    {
                        reportFields = reportFieldsList.ToArray();
                        return reportFields;
                    }

                    // Sources built from a table alone take their DatabaseId from the table's own
                    // database, so Driver below reads the right connection.
                    if (Database == null)
                        DatabaseId = Table.GetDatabaseData().ExtensionId;

                    foreach (ParameterDefinition f in Table.Fields)
                    {
                        // Each column's database type name is mapped through the driver to a .NET
                        // type and a converter, and the converter's runtime type is recorded too.
                        Type dataType = Driver.Driver.ConvertDBTypeToNetType(f.DBTypeName);
                        IORMFieldConverter converter = Driver.Driver.GetMappingConverter(f.DBTypeName);
                        var @field = new ReportFieldData(Table.TableName, f.Name, f.Name, dataType)
                        {
                            IsTableQuoted = Table.IsTableNameQuoted, IsQuoted = f.IsQuoted,
                            TypeOfFieldConverter =
                                converter
                                    .GetType(),
                            FieldConverter = converter
                        };
                        reportFieldsList.Add(@field);
                    }

                    reportFields = reportFieldsList.ToArray();
                }

                return reportFields;
            }
        }

        [WritableValue]
        [PropertyHidden]
        public string TableId
        {
            get => tableId;
            set => tableId = value;
        }

        /// <summary>
        /// Fetched by tableId on first read; a null result is not cached, so later reads try again.
        /// </summary>
        private T Table
        {
            get
            {
                if (table is null)
                {
                    var tableORM = new ORM<T>();
                    table = tableORM.Fetch(tableId);
                }
                return table;
            }
        }

        public string[] Category
        {
            // Groups the source under a fixed "Common" category and the name of the database's
            // folder, which throws if that folder is missing.
            get => new[] {"Common", DatabaseName};
        }

        public override string ToString()
        {
            if (Table != null)
                return Table.EntityName.SplitCamelCaseString();
            else
                return base.ToString();
        }

        public override bool Equals(object b)
        {
            if (!(b is IntegratedDataSource<T> other))
                return false;

            // Both tables must resolve; two sources match when their table entity names and folder
            // ids are equal, even if they are different instances.
            return (Table != null) && (other.Table != null) && (Equals(Table.EntityName, other.Table.EntityName) &&
                Equals(Table.EntityFolderID, other.Table.EntityFolderID));
        }

        public override int GetHashCode()
        {
            // Hashes the table's entity name and folder, the fields Equals compares.
            if (Table == null)
                return 0;
            // unchecked lets the multiply-and-add wrap on overflow instead of throwing.
            unchecked
            {
                int hash = Table.EntityName == null ? 0 : Table.EntityName.GetHashCode();
                return hash * 31 + (Table.EntityFolderID == null ? 0 : Table.EntityFolderID.GetHashCode());
            }
        }

        public EntityReportAction[] GetEntities(DataRow data)
        {
            // All three override settings must be present, otherwise the row maps to no entity.
            if (Table != null && Table.OverrideActionContext && 
                !string.IsNullOrEmpty(Table.OverrideActionContextType) &&
                !string.IsNullOrEmpty(Table.OverrideActionContextID))
                return new[] 
                { 
                    new EntityReportAction()
                    {
                        // The entity id is read from the row column named by
                        // OverrideActionContextID; a non-string value gives a null id.
                        EntityID = data[Table.OverrideActionContextID] as string,
                        EntityTypeName = Table.OverrideActionContextType
                    }
                };
            return new EntityReportAction[0];
        }

        /// <summary>
        /// Uses the same condition as GetEntities, so the key column returned here is the one
        /// GetEntities reads.
        /// </summary>
        public string[] GetKeyFields()
        {
            if (Table != null && Table.OverrideActionContext &&
                !string.IsNullOrEmpty(Table.OverrideActionContextType) &&
                !string.IsNullOrEmpty(Table.OverrideActionContextID))
                return new[] { Table.OverrideActionContextID };
            return new string[0];
        }

        public IORMEntity[] GetExportEntities(IORMEntity[] entities)
        {
            var exportEntities = new List<IORMEntity>();
            if (Table != null)
            {
                exportEntities.Add(Table);
                // Exports the table itself, followed by whatever its definition exports for the
                // given entities.
                exportEntities.AddRange(((AbstractDatabaseDefinition) Table).GetExportEntities(entities));
            }

            return exportEntities.ToArray();
        }
    }
}
