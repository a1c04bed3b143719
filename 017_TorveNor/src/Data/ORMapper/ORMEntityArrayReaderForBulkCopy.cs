/*
 * Turns an array of ORM entities into a DataTable shaped for a bulk insert. The constructor fixes
 * the entity type from the first element. GetTableName reads the table from that type's ORMEntity
 * attribute, and GetSourceTable builds columns from its ORM fields and then fills one row per
 * entity. Column i, accessors[i] and fields[i] are added together, so all three stay aligned by
 * index.
 */
namespace TorveNor.Data.ORMapper
{
    using System;
    using System.Collections.Generic;
    using System.Data;
    using TorveNor.Utilities.Data;

    /// <summary>
    /// Reads new entities into a DataTable for a bulk copy. The first entity's type gives the
    /// table and the columns: one column per writable ORM field, named as the table column and
    /// holding the value as it would be bound as a parameter (null as DBNull).
    /// </summary>
    public class ORMEntityArrayReaderForBulkCopy
    {
        private IORMEntity[] values;
        private Type entityType;

        public ORMEntityArrayReaderForBulkCopy(IORMEntity[] values)
        {
            this.values = values ?? new IORMEntity[0];
            // A null or empty array leaves the type null. GetTableName then returns null and
            // GetSourceTable returns a table with no columns and no rows.
            this.entityType = this.values.Length > 0 ? this.values[0].GetType() : null;
        }

        public string GetTableName()
        {
            if (this.entityType == null)
            {
                return null;
            }
            return ORMEntityAttribute.Of(this.entityType).GetTableName(this.entityType);
        }

        public DataTable GetSourceTable()
        {
            DataTable table = new DataTable(this.GetTableName());
            if (this.entityType == null)
            {
                return table;
            }

            List<DataMemberAccessor> accessors = new List<DataMemberAccessor>();
            List<ORMFieldAttribute> fields = new List<ORMFieldAttribute>();
            // The accessors come from the first entity's type and are applied to every entity
            // below, so the array must hold that type throughout.
            foreach (DataMemberAccessor accessor in DataUtilities.GetDataMemberAccessorsForClass(this.entityType, true, false))
            {
                ORMFieldAttribute field = ORMFieldAttribute.Of(accessor);
                if (field == null || field.IsReadOnly())
                {
                    continue;
                }
                accessors.Add(accessor);
                fields.Add(field);
                // Columns are typed object so whatever the converter or accessor returns fits
                // without a DataTable type check.
                table.Columns.Add(field.GetFieldName(accessor), typeof(object));
            }

            foreach (IORMEntity value in this.values)
            {
                DataRow row = table.NewRow();
                for (int i = 0; i < accessors.Count; i++)
                {
                    DataMemberAccessor accessor = accessors[i];
                    Type dataType = accessor.DataType;
                    bool isArray = dataType.IsArray;
                    // For an array member the converter gets the element type plus the isArray
                    // flag instead of the array type; for example, a string[] member is passed
                    // string and true.
                    if (isArray)
                    {
                        dataType = dataType.GetElementType();
                    }

                    object fieldValue;
                    IORMFieldConverter converter = fields[i].GetConverter(accessor);
                    if (converter != null)
                    {
                        fieldValue = converter.ConvertParameterValue(converter.GetValue(value, dataType, isArray, accessor.Name, accessor));
                    }
                    else
                    {
                        fieldValue = accessor.GetValue(value);
                    }
                    row[i] = fieldValue ?? DBNull.Value;
                }
                table.Rows.Add(row);
            }
            return table;
        }
    }
}
