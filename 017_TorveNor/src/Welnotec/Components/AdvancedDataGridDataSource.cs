/*
 * Publishes the rows of a data grid on a live form session as a report data source, and lets those
 * rows be edited one at a time. ProcessFilterValues has to run first. It reads the form session id
 * out of the filter values and finds the grid control, and GetData returns rows only after that.
 * Columns come from the simple-typed data members of Type, plus a row id column that holds each
 * DataPair's name. The editing methods validate and save through the same grid control, using that
 * row id.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using TorveNor;
using TorveNor.Data.ORMapper;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Flow.Mapping;
using TorveNor.Design.Form;
using TorveNor.Design.Properties;
using TorveNor.Design.Report;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Services.ContextData;
using TorveNor.Utilities;
using TorveNor.Utilities.Data;

namespace Welnotec.Components
{
    /// <summary>
    /// Type drives the columns, the key field and the table name. ComponentId picks which grid in
    /// the form session supplies the rows.
    /// </summary>
    [Writable]
    public class AdvancedDataGridDataSource : AbstractCustomDataSource, IFormComponentAwareFilter<SilverAdvancedDataGrid>, IProcessFilterValues, IReportFilterActionProvider, IReportFilter, IEditableDataSource, IKeyedReport
    {
        private readonly object lockObject = new object();
        public AdvancedDataGridDataSource()
            : base()
        {
        }

        public AdvancedDataGridDataSource(DecisionsType type, string componentId) : this()
        {
            Type = type;
            ComponentId = componentId;
            Name = Type.Name + " (Data Grid)";
        }

        [PropertyHidden]
        public string FormSessionInfoId { get; set; }
        [WritableValue]
        [PropertyHidden]
        public string ComponentId { get; set; }
        [PropertyHidden]
        public SilverAdvancedDataGrid Component { get; set; }

        [PropertyHidden]
        public override ReportFieldData[] OrderByUniqueFields => new ReportFieldData[] { };
        [WritableValue]
        [PropertyHidden]
        public DecisionsType Type { get; set; }

        /// <summary>
        /// Holds the ReportFields result: it is built on the first read and then reused for the
        /// life of this instance.
        /// </summary>
        private ReportFieldData[] _reportFields = null;

        public override ReportFieldData[] ReportFields
        {
            get
            {
                if (_reportFields == null)
                {
                    List<ReportFieldData> result = new List<ReportFieldData>();

                    // Only simple-typed members become columns, so nested objects and collections
                    // have no column.
                    foreach (DataMemberAccessor accessor in DataUtilities.GetDataMemberAccessorsForClass(Type.GetNativeType(), true, true, false))
                    {
                        PropertyClassificationAttribute pca = PropertyClassificationAttribute.Of(accessor.Target);
                        // The override name only changes the display label. The column name and
                        // FieldName stay accessor.Name, so GetDataRowFromEntity can read the value
                        // back by member name.
                        string name = pca != null && !string.IsNullOrEmpty(pca.OverridePropertyName) ? pca.OverridePropertyName : accessor.Name;

                        Type dataType = accessor.DataType;
                        if (dataType.IsSimpleType())
                        {
                            result.Add(new ReportFieldData(TableName, accessor.Name, StringUtils.CapitalizeString(StringUtils.SplitCamelCaseString(name, false).ToLower()), dataType)
                            {
                                FieldName = accessor.Name
                            });
                        }
                    }
                    _reportFields = result.ToArray();
                }
                return _reportFields;
            }
        }

        string tableName;
        protected virtual string TableName
        {
            get
            {
                // A name is cached only when one was found. A type without ORMEntityAttribute
                // repeats the lookup on every read and yields an empty string.
                if (string.IsNullOrEmpty(tableName))
                {
                    ORMEntityAttribute tableNameAttr = ORMEntityAttribute.Of(Type.GetNativeType());
                    tableName = tableNameAttr?.GetTableName(Type.GetNativeType());
                }
                return tableName ?? string.Empty;
            }
        }

        public bool ValidateCell => true;

        public bool ValidateRow => true;
        [WritableValue]
        [PropertyHidden]
        public bool Editable { get; set; }

        public override bool Applies(ReportDefinition definition)
        {
            return false;
        }


        public virtual EntityReportAction[] GetEntities(DataRow data)
        {
            // Entity actions are offered only for platform entity types that have a primary key,
            // and only when the row holds a non-empty key value. In every other case the result is
            // an empty array.
            if (typeof(IPlatformEntity).IsAssignableFrom(Type.GetNativeType()) && !string.IsNullOrEmpty(PrimaryKeyField))
            {
                if (data.Table.Columns.Contains(PrimaryKeyField) && !string.IsNullOrEmpty(data[PrimaryKeyField]?.ToString()))
                {
                    // The `as string` cast gives a null EntityID when the key column holds
                    // something other than a string.
                    return new[] { new EntityReportAction() { EntityID = data[PrimaryKeyField] as string, EntityTypeName = Type.GetNativeType().FullName } };
                }
            }
            return new EntityReportAction[] { };
        }

        public virtual string[] GetKeyFields()
        {
            List<string> keyFields = new List<string>();
            // The result holds zero or one name, depending on whether the ORM attribute yields a
            // key name.
            var keyField = ORMEntityAttribute.Of(Type.GetNativeType())?.GetKeyName(Type.GetNativeType());
            if (!string.IsNullOrEmpty(keyField))
            {
                keyFields.Add(keyField);
            }
            return keyFields.ToArray();
        }

        string primaryKeyField;
        public string PrimaryKeyField
        {
            get
            {
                // Null means not looked up yet, and empty means the type has no primary key. The
                // exception is caught once and the empty result is cached. While Type is null
                // nothing is cached and null is returned.
                if (primaryKeyField == null)
                {
                    if (Type != null)
                    {
                        try
                        {
                            pkField = ORMPrimaryKeyFieldAttribute.GetPrimaryKeyPropertyInfo(Type.GetNativeType());
                            primaryKeyField = pkField.Name;
                        }
                        catch (TorveNor.Data.ORMapper.MissingPrimaryKeyException)
                        {
                            primaryKeyField = string.Empty;
                        }
                    }
                }
                return primaryKeyField;
            }
        }

        public override DataTable GetData(DataTable table, IReportFilter[] filters, int? limitCount, int pageIndex)
        {
            if (table == null)
            {
                table = new DataTable();
            }
            // Columns are added to the table the caller passed in, so it must not already contain
            // __row_id or any field name. DataColumnCollection.Add throws DuplicateNameException
            // on a repeated name.
            table.Columns.Add(new DataColumn(KeyField, typeof(string)));
            foreach (var field in ReportFields)
            {
                // DataColumn does not accept Nullable<T>, so int? becomes an int column and
                // missing values are stored as DBNull.
                table.Columns.Add(new DataColumn(field.Name, field.DataType.IsNullable() ? Nullable.GetUnderlyingType(field.DataType) : field.DataType));
            }

            // Without a bound session and grid, the table has its columns but no rows.
            if (!string.IsNullOrEmpty(FormSessionInfoId) && Component != null)
            {
                DataPair[] values = Component.GetData() ?? new DataPair[] { };
                foreach (DataPair pair in values)
                {
                    var row = GetDataRowFromEntity(table, pair);
                    table.Rows.Add(row);
                }
            }
            return table;
        }

        private DataRow GetDataRowFromEntity(DataTable table, DataPair pair)
        {
            var row = table.NewRow();
            // The pair's Name becomes the row id. Its OutputValue is the object whose members are
            // read by FieldName, and a null member becomes DBNull.
            row[KeyField] = pair.Name;
            foreach (var field in ReportFields)
            {
                row[field.Name] = DataUtilities.GetValue(pair.OutputValue, field.FieldName, false, true) ?? DBNull.Value;
            }
            return row;
        }

        public void ProcessFilterValues(DataPair[] dps)
        {
            // For example, with ComponentId "grid1" the pair searched for is
            // "grid1_formSessionInfoId.Value". When no pair matches, the previous session id and
            // Component are kept.
            DataPair formId = dps.FirstOrDefault(t => t.Name == ComponentId + "_formSessionInfoId.Value");
            if (formId != null)
            {
                FormSessionInfoId = formId.OutputValue as string;

                FormSessionInfo session = FormService.GetFormSessionInfo(FormSessionInfoId, true);
                if (session == null)
                {
                    // An unknown session id fails the whole filter step instead of leaving
                    // Component unset.
                    throw new BusinessRuleException("Session not found.");
                }
                Component = session.GetControlByComponentId<SilverAdvancedDataGrid>(ComponentId);
            }
        }

        public string KeyField { get { return "__row_id"; } }
        DataMemberAccessor pkField=null;

        public EditableFieldInfo[] GetEditableFields()
        {
            // Every report field is offered as editable except one named like the synthetic key
            // column.
            return ReportFields.Where(t => t.Name != KeyField).Select(t => new EditableFieldInfo()
            {
                Name = t.Name
            }).ToArray();
        }

        public ValidationIssue[] ValidateAndSaveRow(string rowId, DataPair[] values)
        {
            return Component.ValidateRowAndSave(rowId, values);
        }

        public ValidationIssue[] GetValidationIssues(string rowId, DataPair[] values)
        {
            // Same grid call as ValidateAndSaveRow but with false as the third argument. Returns
            // null when no grid is bound.
            return Component?.ValidateRowAndSave(rowId, values, false);
        }

        public void SaveRow(string rowId, DataPair[] values)
        {
            // Does nothing when no grid is bound.
            Component?.UpdateRow(rowId, values);
        }
    }
}
