/*
 * Two report data sources read PII metadata straight from the database with raw SQL. One lists the
 * entities that depend on data structures with PII-flagged members, and the other lists those
 * members. Each query asks the database driver for its own literal for true, so the filter matches
 * the current database. Each query then maps the result rows by column position onto plain
 * objects.
 */
using TorveNor.Design.Report;
using TorveNor.Data.ORMapper;
using TorveNor.ServiceLayer.Utilities;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;

namespace TorveNor.Utilities.Data
{
    public class PIIDataStructureUsage
    {
        public string DataStructureName { get; set; }
        public string UseType { get; set; }
        public string UseName { get; set; }
    }

    public class PIIDataField
    {
        public string DataStructureName { get; set; }
        public string FieldName { get; set; }
    }

    [AutoRegisterReportElement("PII Data Structure Usage", new String[]
    {
        "Infrastructure"
    })]
    public class PIIUsageDataSource : ObjectCustomDataSource<PIIDataStructureUsage>
    {
        public override object[] GetObjectsForReport()
        {
            // this is for reports only
            var orm = new DynamicORM();

            // The driver's default column value for true is formatted into the SQL text, so the
            // comparison matches however this database stores booleans.
            var booleanTrueValue = DynamicORM.DatabaseDriver.GetDefaultColumnValueForType(typeof(Boolean), true);
            // The joins repeat rows. Example: a structure with three PII members, used by two
            // entities, returns six rows, each usage three times, because no member column is
            // selected.
            SqlStatementCommand sql = new SqlStatementCommand(string.Format(@"SELECT r.to_entity_id, d.entity_type_short_name, d.entity_name
                        FROM module_resource_dependency r
                        JOIN entity_header_data d ON r.from_entity_id=d.id
                        JOIN defined_data_type_data_member m ON m.data_structure_name=r.to_entity_id
                        WHERE m.pii_field={0}", booleanTrueValue));

            var ds = orm.RunQuery(sql);

            List<PIIDataStructureUsage> usages = new List<PIIDataStructureUsage>();
            // Columns are read by position in SELECT order, and a DBNull cell becomes an empty
            // string through ToString.
            foreach (DataRow row in ds.Tables[0].Rows)
            {
                usages.Add(new PIIDataStructureUsage() { DataStructureName = row[0].ToString(), UseType = row[1].ToString(), UseName = row[2].ToString() });
            }

            return usages.ToArray();
        }
    }

    [AutoRegisterReportElement("PII Fields", new String[]
    {
        "Infrastructure"
    })]
    public class PIIFieldDataSource : ObjectCustomDataSource<PIIDataField>
    {
        public override object[] GetObjectsForReport()
        {
            // this is for reports only
            var orm = new DynamicORM();

            var booleanTrueValue = DynamicORM.DatabaseDriver.GetDefaultColumnValueForType(typeof(Boolean), true);
            // Returns one row per PII-flagged member, with relationship_name as the field name;
            // the inner join drops members whose structure has no entity_header_data row.
            SqlStatementCommand sql = new SqlStatementCommand(string.Format(@"SELECT data_structure_name, relationship_name 
                        FROM defined_data_type_data_member m
                        JOIN entity_header_data d ON d.id = m.data_structure_name
                        WHERE m.pii_field = {0}", booleanTrueValue));

            var ds = orm.RunQuery(sql);

            List<PIIDataField> fields = new List<PIIDataField>();
            foreach (DataRow row in ds.Tables[0].Rows)
            {
                fields.Add(new PIIDataField() { DataStructureName = row[0].ToString(), FieldName = row[1].ToString() });
            }

            return fields.ToArray();
        }
    }
}
