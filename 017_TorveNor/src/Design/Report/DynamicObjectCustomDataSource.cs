using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using TorveNor.Data.ORMapper;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Properties;
using TorveNor.Utilities;
using TorveNor.Utilities.Data;

namespace TorveNor.Design.Report
{
    /// <summary>
    /// A custom data source over a list of objects of one type: each object becomes a row and each
    /// readable member of simple type a column. With related objects flattened, the simple members
    /// of a member that is itself an object become columns too ("Member_SubMember").
    /// </summary>
    [Writable]
    public abstract class DynamicObjectCustomDataSource : AbstractCustomDataSource
    {
        /// <summary>
        /// Columns that link a row to the entity it was read from, for the row's actions.
        /// </summary>
        public const string TYPE_NAME_COL = "report_type_name";
        public const string ID_COL = "report_id_name";

        private const string FLATTEN_SEPARATOR = "_";

        [WritableValue]
        private string reportTypeName;

        [WritableValue]
        private bool exposeEntityColumns;

        protected DynamicObjectCustomDataSource()
        {
        }

        /// <param name="reportType">The type of the objects the report lists.</param>
        /// <param name="exposeEntityColumns">When true, rows read from entities carry the entity's type and id,
        /// so the report can offer the entity's actions.</param>
        protected DynamicObjectCustomDataSource(Type reportType, bool exposeEntityColumns)
        {
            this.reportTypeName = reportType?.FullName;
            this.exposeEntityColumns = exposeEntityColumns;
        }

        [PropertyHidden]
        public Type ReportType
        {
            get { return string.IsNullOrEmpty(this.reportTypeName) ? null : TypeUtilities.FindTypeByFullName(this.reportTypeName, false); }
        }

        /// <summary>
        /// Whether members that are objects themselves are spread into columns of their own members.
        /// </summary>
        [PropertyHidden]
        public virtual bool FlattenRelatedObjects
        {
            get { return true; }
        }

        public abstract object[] GetObjectsForReport();

        /// <summary>
        /// Sources that can page or filter while fetching override this; by default all objects
        /// are fetched and the report filters them afterwards.
        /// </summary>
        public virtual object[] GetObjectsForReportWithFilters(IReportFilter[] filters, int page, int? count)
        {
            return this.GetObjectsForReport();
        }

        public override ReportFieldData[] ReportFields
        {
            get
            {
                Type type = this.ReportType;
                if (type == null)
                    return new ReportFieldData[0];

                string tableName = type.Name;
                List<ReportFieldData> fields = new List<ReportFieldData>();
                foreach (DataMemberAccessor accessor in GetReadableMembers(type))
                {
                    if (IsSimpleType(accessor.DataType))
                    {
                        fields.Add(new ReportFieldData(tableName, accessor.Name, StringUtils.SplitCamelCaseString(accessor.Name, false), accessor.DataType));
                    }
                    else if (this.FlattenRelatedObjects && !IsListType(accessor.DataType))
                    {
                        foreach (DataMemberAccessor subAccessor in GetReadableMembers(accessor.DataType).Where(a => IsSimpleType(a.DataType)))
                        {
                            string name = accessor.Name + FLATTEN_SEPARATOR + subAccessor.Name;
                            fields.Add(new ReportFieldData(tableName, name,
                                StringUtils.SplitCamelCaseString(accessor.Name, false) + " " + StringUtils.SplitCamelCaseString(subAccessor.Name, false),
                                subAccessor.DataType)
                            {
                                FieldCategory = StringUtils.SplitCamelCaseString(accessor.Name, false)
                            });
                        }
                    }
                }
                return fields.ToArray();
            }
        }

        /// <summary>
        /// Listed for an empty report, or one whose only data source is this one.
        /// </summary>
        public override bool Applies(ReportDefinition definition)
        {
            return definition == null || !definition.Filters.OfType<IReportDataSource>().Any(ds => ds != this);
        }

        public override DataTable GetData(DataTable currentTable, IReportFilter[] filters, int? limitCount, int pageIndex)
        {
            ReportFieldData[] fields = this.ReportFields;
            DataTable table = new DataTable(this.ReportType?.Name ?? "data");
            table.Columns.AddRange(GetColumnsFromReportFields(fields));
            if (this.exposeEntityColumns)
            {
                table.Columns.Add(new DataColumn(TYPE_NAME_COL, typeof(string)));
                table.Columns.Add(new DataColumn(ID_COL, typeof(string)));
            }

            object[] objects = this.GetObjectsForReportWithFilters(filters, pageIndex, limitCount) ?? new object[0];
            foreach (object item in objects)
            {
                if (item == null)
                    continue;

                DataRow row = table.NewRow();
                foreach (ReportFieldData field in fields)
                {
                    object value = GetFieldValue(item, field.Name);
                    row[field.Name] = value ?? DBNull.Value;
                }

                if (this.exposeEntityColumns && item is IORMEntity entity)
                {
                    string id = entity.GetPrimaryKeyValue(false);
                    // A row without an id gets no link, so it shows no actions.
                    if (!string.IsNullOrEmpty(id))
                    {
                        row[TYPE_NAME_COL] = item.GetType().FullName;
                        row[ID_COL] = id;
                    }
                }

                table.Rows.Add(row);
            }
            return table;
        }

        private static object GetFieldValue(object item, string fieldName)
        {
            int separator = fieldName.IndexOf(FLATTEN_SEPARATOR, StringComparison.Ordinal);
            DataMemberAccessor accessor = GetReadableMembers(item.GetType()).FirstOrDefault(a => a.Name == fieldName);
            if (accessor != null)
                return accessor.GetValue(item);

            // A flattened field is read through the member that holds the related object.
            while (separator > 0)
            {
                string memberName = fieldName.Substring(0, separator);
                DataMemberAccessor parent = GetReadableMembers(item.GetType()).FirstOrDefault(a => a.Name == memberName);
                if (parent != null)
                {
                    object related = parent.GetValue(item);
                    if (related == null)
                        return null;
                    string subName = fieldName.Substring(separator + FLATTEN_SEPARATOR.Length);
                    DataMemberAccessor sub = GetReadableMembers(related.GetType()).FirstOrDefault(a => a.Name == subName);
                    return sub?.GetValue(related);
                }
                separator = fieldName.IndexOf(FLATTEN_SEPARATOR, separator + 1, StringComparison.Ordinal);
            }
            return null;
        }

        private static IEnumerable<DataMemberAccessor> GetReadableMembers(Type type)
        {
            return DataUtilities.GetDataMemberAccessorsForClass(type, true, true)
                .Where(a => a.CanRead && a.DataType != null);
        }

        private static bool IsSimpleType(Type type)
        {
            Type underType = Nullable.GetUnderlyingType(type) ?? type;
            return underType.IsPrimitive || underType.IsEnum || underType == typeof(string) || underType == typeof(decimal) ||
                underType == typeof(DateTime) || underType == typeof(TimeSpan) || underType == typeof(Guid) || underType == typeof(ReportImageData);
        }

        private static bool IsListType(Type type)
        {
            return type != typeof(string) && typeof(IEnumerable).IsAssignableFrom(type);
        }
    }
}
