using System;
using System.Collections.Generic;
using System.Linq;
using TorveNor.Data.ORMapper;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Properties;
using TorveNor.ServiceLayer.Services.DatabaseIntegration;
using TorveNor.ServiceLayer.Services.DatabaseIntegration.IntegrationDefinitions;

namespace TorveNor.Design.Report.Service.FilterFactory
{
    /// <summary>
    /// Report data source over a table relationship of an integrated database: the from table
    /// inner-joined to the to table on the relationship's field pairs, with the columns of both.
    /// The relationship is loaded lazily from its id, so an instance restored with only the ids
    /// still works.
    /// </summary>
    [Writable]
    public class RelationshipDataSource : BaseIntegratedDataSource, ISpecifiedCategoryReportFilter
    {
        private TableRelationshipDefinition relationship;

        [WritableValue]
        private string relationshipId;

        [WritableValue]
        private bool extendNameWithFields;

        public RelationshipDataSource()
        {
        }

        public RelationshipDataSource(TableRelationshipDefinition relationship, DatabaseData database)
            : base(database)
        {
            this.relationship = relationship;
            this.relationshipId = relationship.DefinitionId;
        }

        [PropertyHidden]
        public string RelationshipId
        {
            get { return relationshipId; }
            set { relationshipId = value; }
        }

        /// <summary>
        /// Names the source after the joined fields too, for relationships between the same two
        /// tables.
        /// </summary>
        [PropertyHidden]
        public bool ExtendNameWithFields
        {
            get { return extendNameWithFields; }
            set { extendNameWithFields = value; }
        }

        private TableRelationshipDefinition Relationship
        {
            get
            {
                if (relationship == null && !string.IsNullOrEmpty(relationshipId))
                {
                    relationship = new ORM<TableRelationshipDefinition>().Fetch(relationshipId);
                }
                return relationship;
            }
        }

        /// <summary>
        /// The joined field pairs, from field first; a pair with either side empty is not used.
        /// </summary>
        private Tuple<string, string>[] FieldPairs
        {
            get
            {
                TableRelationshipDefinition r = Relationship;
                return new[]
                {
                    Tuple.Create(r.FromField, r.ToField),
                    Tuple.Create(r.FromField1, r.ToField1),
                    Tuple.Create(r.FromField2, r.ToField2)
                }.Where(p => !string.IsNullOrEmpty(p.Item1) && !string.IsNullOrEmpty(p.Item2)).ToArray();
            }
        }

        private RelationshipColumnInfo[] FromColumns
        {
            get { return Relationship.GetFromTableFields(Database.DBType, Database.ConnectionString) ?? new RelationshipColumnInfo[0]; }
        }

        private RelationshipColumnInfo[] ToColumns
        {
            get { return Relationship.GetToTableFields(Database.DBType, Database.ConnectionString) ?? new RelationshipColumnInfo[0]; }
        }

        /// <summary>
        /// Leaves the statement unchanged when the relationship no longer resolves or joins no
        /// fields.
        /// </summary>
        public override void Apply(CompositeSelectStatement statement)
        {
            if (Relationship == null || FieldPairs.Length == 0)
                return;

            CompositeSelectStatement.TableDefinition fromTable = new CompositeSelectStatement.TableDefinition(Relationship.FromTableName);
            statement.PrimaryTable = fromTable;
            CompositeSelectStatement.TableDefinition toTable = new CompositeSelectStatement.TableDefinition(Relationship.ToTableName);

            WhereCondition[] joinConditions = FieldPairs
                .Select(p => (WhereCondition)new FieldToFieldWhereCondition(string.Format("{0}.{1}", fromTable.AliasName, p.Item1), string.Format("{0}.{1}", toTable.AliasName, p.Item2), QueryMatchType.Equals))
                .ToArray();
            statement.JoinList.Add(new CompositeSelectStatement.JoinDefinition(CompositeSelectStatement.JoinType.InnerJoin, toTable, new AndWhereSet(joinConditions)));

            foreach (RelationshipColumnInfo column in FromColumns)
            {
                fromTable.Fields.Add(new CompositeSelectStatement.FieldDefinition(column.Name, false));
            }
            foreach (RelationshipColumnInfo column in ToColumns)
            {
                toTable.Fields.Add(new CompositeSelectStatement.FieldDefinition(column.Name, false));
            }
        }

        public override bool FilterApplies(CompositeSelectStatement jSelect)
        {
            // Like a single table, the relationship can only be the primary source.
            return jSelect.PrimaryTable == null;
        }

        [PropertyHidden]
        public override ReportFieldData[] ReportFields
        {
            get
            {
                List<ReportFieldData> fields = new List<ReportFieldData>();
                if (Relationship == null)
                    return fields.ToArray();

                foreach (RelationshipColumnInfo column in FromColumns)
                {
                    fields.Add(GetField(Relationship.FromTableName, column));
                }
                foreach (RelationshipColumnInfo column in ToColumns)
                {
                    fields.Add(GetField(Relationship.ToTableName, column));
                }
                return fields.ToArray();
            }
        }

        private ReportFieldData GetField(string tableName, RelationshipColumnInfo column)
        {
            Type netType = Driver.Driver.ConvertDBTypeToNetType(column.DbType);
            IORMFieldConverter converter = Driver.Driver.GetMappingConverter(column.DbType);
            return new ReportFieldData(tableName, column.Name, StringUtils.CapitalizeString(column.Name, '_', " "), netType)
            {
                TypeOfFieldConverter = converter.GetType(),
                FieldConverter = converter
            };
        }

        public string[] Category
        {
            // Grouped with the database's tables.
            get { return new string[] { "Common", DatabaseName }; }
        }

        /// <summary>
        /// "From Table - To Table", or with ExtendNameWithFields "From Table (a, b) - To Table (c, d)".
        /// </summary>
        public override string ToString()
        {
            if (Relationship == null)
                return base.ToString();

            string from = StringUtils.SplitCamelCaseString(Relationship.FromTableName ?? string.Empty);
            string to = StringUtils.SplitCamelCaseString(Relationship.ToTableName ?? string.Empty);
            if (ExtendNameWithFields)
            {
                from += " (" + string.Join(", ", FieldPairs.Select(p => p.Item1)) + ")";
                to += " (" + string.Join(", ", FieldPairs.Select(p => p.Item2)) + ")";
            }
            return from + " - " + to;
        }

        /// <summary>
        /// Two sources are equal when they stand for the same relationship.
        /// </summary>
        public override bool Equals(object b)
        {
            RelationshipDataSource other = b as RelationshipDataSource;
            return other != null && !string.IsNullOrEmpty(RelationshipId) && RelationshipId == other.RelationshipId;
        }

        public override int GetHashCode()
        {
            return RelationshipId == null ? 0 : RelationshipId.GetHashCode();
        }
    }
}
