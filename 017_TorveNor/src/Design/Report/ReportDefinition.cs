/*
 * Holds everything stored about one report and keeps the objects that belong to it linked back to
 * it. Filters, calculated fields and charts each get this definition set as their owner when they
 * are read or assigned, because copies read from storage come back without that link. Field
 * lookups go through a two-slot cache that ReportHelper fills from the filters and ClearTree
 * empties, so every filter change has to pass through these members or call ClearTree itself.
 * GetSqlStatement lets the SQL filters build a statement in order, then adds every field that the
 * columns, views, calendar, tiles and matrix read. Cell values are turned into DataPairs for
 * display. SaveReport serializes the whole object into its ElementRegistration, stamps the save
 * time, and then refreshes the snapshot setup and the cached copy.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Linq;
using TorveNor.Data.ORMapper;
using TorveNor.Design.ConfigurationStorage;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Flow.Mapping;
using TorveNor.Design.Report.Calendar;
using TorveNor.Design.Report.InlineFields;
using TorveNor.Design.Report.Matrix;
using TorveNor.Design.Report.Matrix.IntersectionTemplate;
using TorveNor.Design.Report.Service;
using TorveNor.Design.Report.Service.Comunication;
using TorveNor.Design.Report.Service.Utils;
using TorveNor.Design.Report.SubcalcFields;
using TorveNor.Design.Report.Tiles;
using TorveNor.ServiceLayer.Services.ConfigurationStorage;
using TorveNor.ServiceLayer.Services.ContextData;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Utilities;
using Welnotec.Components.Page.ReportViewer;

namespace TorveNor.Design.Report
{
    /// <summary>
    /// The stored definition of a report: its data sources and filters, the columns shown, the
    /// views, charts and matrix, and the settings of the generated API and snapshots. It builds the
    /// SQL statement of the report from its filters and turns result rows into data pairs.
    /// </summary>
    [Writable]
    public class ReportDefinition : INotifyPropertyChanged, IExportable
    {
        /// <summary>
        /// Never handed out as null: the ReportFilters getter replaces a null list with an empty
        /// one on its first read.
        /// </summary>
        private ReportFilters reportFilters = new ReportFilters();
        /// <summary>
        /// The array fields below are replaced whole by this class's own members rather than
        /// changed in place. Each change therefore goes through a setter and raises
        /// PropertyChanged.
        /// </summary>
        private ReportColumn[] columns = new ReportColumn[0];
        private ChartInfo[] charts = new ChartInfo[0];
        private SubCalcFieldDefinition[] subTotals = new SubCalcFieldDefinition[0];
        private string[] clientGroupBy = new string[0];
        private string[] clientSortBy = new string[0];
        /// <summary>
        /// Stays null until the MatrixDefinition getter creates an empty one. HasMatrixDefintion
        /// and GetFieldsReadByViews read this field directly, so checking for a matrix never
        /// creates one.
        /// </summary>
        private MatrixDefinition matrixDefinition;
        /// <summary>
        /// An empty value reads back as the shared default service name; see the
        /// GeneratedServiceName getter.
        /// </summary>
        private string generatedServiceName;
        private string reportNamespace;
        /// <summary>
        /// Full type name of the behavior. The behavior field caches the instance made from this
        /// name and is cleared whenever the name changes, so the two cannot drift apart.
        /// </summary>
        private string reportBehaviorType;
        private IReportBehavior behavior;

        // The available fields are read from every data source on each request otherwise; the
        // cache is dropped by ClearTree whenever the filters change.
        private ReportFieldDataInfo[] availableFieldsCache;
        /// <summary>
        /// Same cache, but filled with encrypted columns included. The two lists are kept apart
        /// because GetAvailableFieldInfos returns whichever one matches its flag.
        /// </summary>
        private ReportFieldDataInfo[] availableFieldsWithEncryptedCache;

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Sets the defaults a new report starts with: the data view is shown, sorting, grouping
        /// and adding several columns are allowed, a page holds 100 rows, the matrix is capped at
        /// 100 rows and 100 columns, and a calendar cell shows at most 3 events.
        /// </summary>
        public ReportDefinition()
        {
            this.ShowDataView = true;
            this.CanAddMultipleColumns = true;
            this.IsSortingEnable = true;
            this.IsGroupingEnable = true;
            this.RowsPerPage = 100;
            this.MatrixMaximumRows = 100;
            this.MatrixMaximumColumns = 100;
            this.MaxNumberOfEventsInCell = 3;
        }

        #region Identity

        [WritableValue]
        public string ReportName { get; set; }

        [WritableValue]
        public string ReportDescription { get; set; }

        /// <summary>
        /// The element registration the definition is stored in; set when the report is loaded.
        /// </summary>
        public string RegistrationID { get; set; }

        /// <summary>
        /// The in-memory context the definition is being viewed or designed in.
        /// </summary>
        public string ReportContextId { get; set; }

        /// <summary>
        /// Ticks of the last save, so view configurations can tell whether they were made for this
        /// version of the definition.
        /// </summary>
        [WritableValue]
        public long Timestamp { get; set; }

        #endregion

        #region Filters and data sources

        [WritableValue]
        public ReportFilters ReportFilters
        {
            // Every read re-links each filter to this definition, so a filter used anywhere has
            // its owner, at the cost of one loop over the list. Null entries are passed over.
            get
            {
                if (this.reportFilters == null)
                    this.reportFilters = new ReportFilters();
                // Filters read from storage do not know their report yet.
                foreach (IReportFilter filter in this.reportFilters)
                {
                    if (filter != null && filter.Report != this)
                        filter.Report = this;
                }
                return this.reportFilters;
            }
            // Assigning a new list does not link its filters here; the getter does that on the
            // next read. The field cache is dropped because the available fields are derived from
            // the filters.
            set
            {
                this.reportFilters = value;
                this.ClearTree();
                // Raised under the name Filters by both filter properties, so listeners only need
                // to watch one name.
                this.OnPropertyChanged("Filters");
            }
        }

        public IReportFilter[] Filters
        {
            // Returns an array copy of the list, so changing the returned array leaves the
            // definition untouched. Edits must go through the setter, AddFilter or RemoveFilter.
            get { return this.ReportFilters.ToArray(); }
            set
            {
                // Clear goes through the getter, so a null list is made empty first. Each given
                // filter is then linked and appended in order, and that order is the one
                // GetSqlStatement applies them in.
                this.ReportFilters.Clear();
                if (value != null)
                {
                    foreach (IReportFilter filter in value)
                    {
                        filter.Report = this;
                        this.reportFilters.Add(filter);
                    }
                }
                this.ClearTree();
                this.OnPropertyChanged("Filters");
            }
        }

        /// <summary>
        /// Filters that always apply before the report's own filters, whatever the user sets at
        /// runtime.
        /// </summary>
        [WritableValue]
        public IReportFilter[] BaseView { get; set; }

        /// <summary>
        /// When false, rows marked deleted are left out of the report's tables.
        /// </summary>
        [WritableValue]
        public bool IncludeDeleted { get; set; }

        public IReportFilter[] RuntimeEditable
        {
            // Only the filters a user may change while running the report; null entries are
            // skipped.
            get { return this.Filters.Where(f => f != null && f.IsRuntimeEditable).ToArray(); }
        }

        /// <summary>
        /// Adds a filter; a generated filter (one put in by a dashboard) is added only when no
        /// filter of its type is there yet.
        /// </summary>
        public void AddFilter(IReportFilter filter, bool generated)
        {
            if (filter == null)
                throw new ArgumentNullException("filter");

            filter.Report = this;
            // Generated filters take their own path so that IsFilterGenerated can later tell them
            // apart from the filters the designer added.
            if (generated)
                this.ReportFilters.AddGenerated(filter);
            else
                this.ReportFilters.Add(filter);

            this.ClearTree();
            this.OnPropertyChanged("Filters");
        }

        public void RemoveFilter(IReportFilter filter)
        {
            // The cache and the listeners are touched only when the filter was actually in the
            // list.
            if (this.ReportFilters.Remove(filter))
            {
                this.ClearTree();
                this.OnPropertyChanged("Filters");
            }
        }

        public bool IsFilterGenerated(IReportFilter filter)
        {
            return this.ReportFilters.IsFilterGenerated(filter);
        }

        public bool HasDataSourcesOrFilters()
        {
            // Counts data sources and plain filters alike, whatever their kind.
            return this.ReportFilters.Count > 0;
        }

        public bool UsesCustomDataSource()
        {
            // A filter may implement both the custom and the SQL interface. Such a filter counts
            // as custom here, and it is excluded from UsesSqlDataSources and DatabaseDriver.
            return this.Filters.Any(f => f is ICustomReportDataSource);
        }

        public bool UsesSqlDataSources()
        {
            return this.Filters.Any(f => f is ISqlReportDataSource && !(f is ICustomReportDataSource));
        }

        public ICustomReportDataSource[] GetCustomDataSources()
        {
            return this.Filters.OfType<ICustomReportDataSource>().ToArray();
        }

        /// <summary>
        /// The driver of the first SQL data source; null when the report reads no SQL source.
        /// </summary>
        public IReportDataDriver DatabaseDriver
        {
            get
            {
                // Sources without a driver are passed over. If the first SQL source has a null
                // driver, the next source's driver is returned instead.
                return this.Filters
                    .OfType<ISqlReportDataSource>()
                    .Where(ds => !(ds is ICustomReportDataSource))
                    .Select(ds => ds.Driver)
                    .FirstOrDefault(driver => driver != null);
            }
        }

        /// <summary>
        /// Data sources that could not be read back (their type is gone or their data broken).
        /// </summary>
        public IEnumerable<IReportFilter> GetNotAvailableDataSources()
        {
            // Filters that failed to load stay in the list as InvalidDataSource entries.
            // ValidateData reports the filters as invalid for as long as any of them remain.
            return this.Filters.OfType<InvalidDataSource>().Cast<IReportFilter>().ToArray();
        }

        public void RemoveNotAvailableFilters()
        {
            // The list of entries to remove is already an array, so the loop does not walk the
            // list it removes from.
            foreach (IReportFilter filter in this.GetNotAvailableDataSources())
                this.ReportFilters.Remove(filter);
            this.ClearTree();
        }

        /// <summary>
        /// Names of the data sources, as used by calculated columns to pick a source.
        /// </summary>
        public IEnumerable<string> GetAvailableDataSources()
        {
            // A source without a name is listed by its ToString text. Distinct drops repeated
            // names, so two sources with one name appear once.
            return this.Filters
                .OfType<IReportDataSource>()
                .Select(ds => ds.Name ?? ds.ToString())
                .Distinct();
        }

        public IEnumerable<string> GetDataSourceFields(string dataSourceName)
        {
            // Encrypted columns are left out. A null or empty source name returns the fields of
            // every source.
            return this.GetAvailableFieldInfos(true)
                .Where(f => string.IsNullOrEmpty(dataSourceName) || f.DataSourceName == dataSourceName)
                .Select(f => f.Name);
        }

        #endregion

        #region Fields

        /// <summary>
        /// Drops the cached list of available fields, so the next read asks the data sources again.
        /// </summary>
        public void ClearTree()
        {
            // Both caches are cleared together because both lists come from the same filters.
            this.availableFieldsCache = null;
            this.availableFieldsWithEncryptedCache = null;
        }

        /// <summary>
        /// Each list is built once from the current filters and kept until ClearTree. Callers
        /// receive the cached array itself, so changing its items changes what later callers see.
        /// </summary>
        public ReportFieldDataInfo[] GetAvailableFieldInfos(bool excludeEncryptedColumns)
        {
            if (excludeEncryptedColumns)
            {
                if (this.availableFieldsCache == null)
                    this.availableFieldsCache = ReportHelper.GetAvailableFields(this.Filters, true).ToArray();
                return this.availableFieldsCache;
            }

            if (this.availableFieldsWithEncryptedCache == null)
                this.availableFieldsWithEncryptedCache = ReportHelper.GetAvailableFields(this.Filters, false).ToArray();
            return this.availableFieldsWithEncryptedCache;
        }

        public ReportFieldData[] GetAvailableFields()
        {
            // Leaves encrypted columns out by default.
            return this.GetAvailableFields(true);
        }

        public ReportFieldData[] GetAvailableFields(bool excludeEncryptedColumns)
        {
            // Unlike GetAvailableFieldInfos, this builds a new array on every call, so callers may
            // change it without touching the cache.
            return this.GetAvailableFieldInfos(excludeEncryptedColumns).Cast<ReportFieldData>().ToArray();
        }

        /// <summary>
        /// The available fields with the given names, in the order of the names; a name may be
        /// given with its table ("Table.Field"). Names with no field are skipped.
        /// </summary>
        public ReportFieldData[] GetAvailableFields(string[] fieldNames)
        {
            List<ReportFieldData> result = new List<ReportFieldData>();
            // A null list of names yields an empty array rather than null.
            if (fieldNames == null)
                return result.ToArray();

            ReportFieldDataInfo[] available = this.GetAvailableFieldInfos(true);
            foreach (string fieldName in fieldNames)
            {
                // A plain name is tried first, then the Table.Field form. For example,
                // 'Orders.Total' matches no field named that, so it then matches a field named
                // Total in table Orders. A field found twice is added only once.
                ReportFieldData field = available.FirstOrDefault(f => f.Name == fieldName)
                    ?? available.FirstOrDefault(f => f.TableName + "." + f.Name == fieldName);
                if (field != null && !result.Contains(field))
                    result.Add(field);
            }
            return result.ToArray();
        }

        /// <summary>
        /// The fields of the report's records: the fields of its data sources and the fields its
        /// calculated columns add.
        /// </summary>
        public ReportFieldDataInfo[] GetReportFields()
        {
            // Starts from the source fields without encrypted columns, then appends each
            // calculated column's field unless a field of that name is already listed. A source
            // field therefore wins over a calculated one with the same name.
            List<ReportFieldDataInfo> fields = new List<ReportFieldDataInfo>(this.GetAvailableFieldInfos(true));
            foreach (ReportColumn column in this.Columns.Where(c => c.InlineField != null && c.FieldData != null))
            {
                if (!fields.Exists(f => f.Name == column.FieldData.Name))
                {
                    // Keeps the column's own object when it already is an info; otherwise it is
                    // wrapped in a new one.
                    ReportFieldDataInfo info = column.FieldData as ReportFieldDataInfo ?? new ReportFieldDataInfo(column.FieldData);
                    fields.Add(info);
                }
            }
            return fields.ToArray();
        }

        public ReportFieldDataInfo GetReportFieldDataInfo(string dataSourceName, string fieldName)
        {
            ReportFieldDataInfo[] fields = this.GetAvailableFieldInfos(true);
            // Looks for the name within the given source first. If that source has no such field,
            // the first field of that name from any source is taken, so a wrong source name still
            // finds a field.
            return fields.FirstOrDefault(f => f.Name == fieldName && (string.IsNullOrEmpty(dataSourceName) || f.DataSourceName == dataSourceName))
                ?? fields.FirstOrDefault(f => f.Name == fieldName);
        }

        /// <summary>
        /// Leaves out fields whose type a report cannot show (binary data and nested records).
        /// </summary>
        public IEnumerable<ReportFieldData> RemoveIgnoredFieldTypes(IEnumerable<ReportFieldData> fields)
        {
            // A null input gives an empty array.
            if (fields == null)
                return new ReportFieldData[0];
            return fields.Where(f => f != null && !IsIgnoredFieldType(f.DataType)).ToArray();
        }

        private static bool IsIgnoredFieldType(Type type)
        {
            // A field whose type is unknown is kept.
            if (type == null)
                return false;
            return type == typeof(byte[]) || type == typeof(DataTable) || type == typeof(DataSet);
        }

        /// <summary>
        /// The fields the data is ordered by when the user sets no sort: the report's own order
        /// field first, then the unique fields of each data source.
        /// </summary>
        public ReportFieldData[] GetFieldsToOrderBy()
        {
            List<ReportFieldData> result = new List<ReportFieldData>();
            // The report's order field goes first only when it resolves to an available field that
            // is allowed to sort. An order field that names nothing available is dropped without
            // notice.
            if (!string.IsNullOrEmpty(this.OrderByField))
            {
                ReportFieldData orderField = this.GetAvailableFields(new[] { this.OrderByField }).FirstOrDefault();
                if (orderField != null && !orderField.NeverSortAndGroup)
                    result.Add(orderField);
            }
            // The sources' unique fields follow, skipping any name already listed, so the order
            // field is never repeated.
            foreach (ReportFieldDataInfo field in ReportHelper.GetFieldsToOrderBy(this.Filters))
            {
                if (!result.Exists(f => f.Name == field.Name))
                    result.Add(field);
            }
            return result.ToArray();
        }

        /// <summary>
        /// Date fields the report shows as stored, without moving them into the user's time zone:
        /// those a date handling data source excludes from translation.
        /// </summary>
        public string[] GetDoNotTranslateDateFields()
        {
            // Without any date-handling source no field is excluded, and the field list is not
            // read at all.
            IReportDataSourceDateHandler[] handlers = this.Filters.OfType<IReportDataSourceDateHandler>().ToArray();
            if (handlers.Length == 0)
                return new string[0];

            // Only DateTime fields, nullable or not, are checked. A name is kept when any one
            // handler excludes it.
            return this.GetAvailableFieldInfos(true)
                .Where(f => f.DataType == typeof(DateTime) || f.DataType == typeof(DateTime?))
                .Select(f => f.Name)
                .Where(name => handlers.Any(h => h.ExcludeFromDateTranslation(name)))
                .Distinct()
                .ToArray();
        }

        #endregion

        #region Columns

        [WritableValue]
        public ReportColumn[] Columns
        {
            get
            {
                // Like the filter getter, every read links each calculated field to this
                // definition. Null columns are passed over by the null-conditional check.
                if (this.columns == null)
                    this.columns = new ReportColumn[0];
                // Calculated fields read from storage do not know their report yet.
                foreach (ReportColumn column in this.columns)
                {
                    if (column?.InlineField != null && column.InlineField.ReportDefinition != this)
                        column.InlineField.ReportDefinition = this;
                }
                return this.columns;
            }
            set
            {
                // A null assignment stores an empty array, so the getter never returns null.
                this.columns = value ?? new ReportColumn[0];
                this.OnPropertyChanged("Columns");
            }
        }

        /// <summary>
        /// The calculated fields of the report, one for each calculated column.
        /// </summary>
        public InlineField[] InlineCalcFields
        {
            // Plain columns are left out, so this array is shorter than Columns whenever the
            // report has plain columns.
            get { return this.Columns.Where(c => c.InlineField != null).Select(c => c.InlineField).ToArray(); }
        }

        public ReportColumn GetColumnById(string columnId)
        {
            return this.Columns.FirstOrDefault(c => c.Id == columnId);
        }

        public ReportColumn GetColumnByContextId(string contextId)
        {
            // Looks the column up by its remote context id first. Failing that, ReportHelper turns
            // the context id into a field id, and that id is looked up as a column id.
            return this.Columns.FirstOrDefault(c => c.RemoteContextId == contextId)
                ?? this.GetColumnById(ReportHelper.GetFieldIdByContextId(contextId));
        }

        public ReportColumn GetColumnByField(string fieldName)
        {
            return this.Columns.FirstOrDefault(c => c.FieldData != null && c.FieldData.Name == fieldName);
        }

        /// <summary>
        /// Finds a column by its field name, or else by its title.
        /// </summary>
        public ReportColumn GetColumnByName(string name)
        {
            // The field name wins: a column whose field is named X is found before a different
            // column titled X.
            return this.GetColumnByField(name) ?? this.Columns.FirstOrDefault(c => c.Title == name);
        }

        public ReportColumn AddColumn(string fieldName)
        {
            return this.AddColumn(fieldName, null);
        }

        /// <summary>
        /// Adds a column for the available field of that name (from the named data source when one
        /// is given); returns null when no such field is available.
        /// </summary>
        public ReportColumn AddColumn(string fieldName, string dataSourceName)
        {
            // Goes through GetReportFieldDataInfo, so a field missing from the named source may
            // still be taken from another source.
            ReportFieldDataInfo field = this.GetReportFieldDataInfo(dataSourceName, fieldName);
            if (field == null)
                return null;

            // The column records the source the field actually came from, which can differ from
            // the name that was asked for.
            ReportColumn column = new ReportColumn(field)
            {
                DataSource = field.DataSourceName
            };
            // A new array is assigned through the setter, so PropertyChanged fires once for each
            // added column.
            this.Columns = this.Columns.Concat(new[] { column }).ToArray();
            return column;
        }

        public List<ReportColumn> AddColumns(ReportFieldInfo[] fieldInfos)
        {
            List<ReportColumn> added = new List<ReportColumn>();
            // A null input adds nothing. Fields that cannot be found are skipped, and the result
            // holds only the columns actually added, in input order.
            foreach (ReportFieldInfo fieldInfo in fieldInfos ?? new ReportFieldInfo[0])
            {
                ReportColumn column = this.AddColumn(fieldInfo.FieldName, fieldInfo.DataSource);
                if (column != null)
                    added.Add(column);
            }
            return added;
        }

        /// <summary>
        /// Adds a calculated column of the given inline field type; returns null when the name is
        /// no inline field type.
        /// </summary>
        public ReportColumn AddCalculatedColumnByTypeName(string typeName)
        {
            Type inlineFieldType = TypeUtilities.FindTypeByFullName(typeName, false);
            // Returns null instead of a column for names that resolve to no type, to an abstract
            // type, or to a type that is not an InlineField.
            if (inlineFieldType == null || inlineFieldType.IsAbstract || !typeof(InlineField).IsAssignableFrom(inlineFieldType))
                return null;

            // Activator needs a public parameterless constructor and throws without one.
            InlineField inlineField = (InlineField)Activator.CreateInstance(inlineFieldType);
            inlineField.ReportDefinition = this;

            // Each calculated column gets its own field name, so two columns of the same type do
            // not collide in the result rows.
            string baseName = string.IsNullOrEmpty(inlineField.Name) ? StringUtils.SplitCamelCaseString(inlineFieldType.Name, false) : inlineField.Name;
            // The name is numbered from 2. If a column already uses baseName, index becomes 2 and
            // the name becomes baseName followed by ' 2'; if that is taken too, ' 3' follows, and
            // so on. Only the first copy keeps index 1.
            string name = baseName;
            int index = 1;
            while (this.Columns.Any(c => c.FieldData != null && c.FieldData.Name == name))
                name = baseName + " " + (++index);
            inlineField.Name = name;

            // The field has no table name, because its value is calculated from the row rather
            // than read from a table.
            ReportFieldDataInfo fieldData = new ReportFieldDataInfo(new ReportFieldData(null, name, inlineField.DataType));
            // The first column of a type takes the field's default title; later copies show their
            // numbered name so the titles differ. The sort, group and filter permissions and the
            // link flag all come from the inline field.
            ReportColumn column = new ReportColumn(fieldData)
            {
                InlineField = inlineField,
                Title = index > 1 ? name : inlineField.GetDefaultColumnTitle(),
                CanSort = inlineField.GetCanSort(),
                CanGroup = inlineField.GetCanGroup(),
                CanFilter = inlineField.GetCanFilter(),
                IsLink = inlineField.IsLink
            };
            this.Columns = this.Columns.Concat(new[] { column }).ToArray();
            return column;
        }

        public void RemoveColumn(ReportColumn column)
        {
            if (column == null)
                return;
            // The column is removed by reference, so a different column object that looks the same
            // stays.
            this.Columns = this.Columns.Where(c => c != column).ToArray();

            // Grouping and sorting by a field no other column shows would point at nothing.
            string fieldName = column.FieldData?.Name;
            // While another column still shows the same field, the grouping and sorting on it stay
            // in place. Calculated columns are matched by their field name as well.
            if (fieldName != null && this.GetColumnByField(fieldName) == null)
            {
                if (this.ClientGroupBy.Contains(fieldName))
                    this.ClientGroupBy = this.ClientGroupBy.Where(g => g != fieldName).ToArray();
                if (this.ClientSortBy.Contains(fieldName))
                    this.ClientSortBy = this.ClientSortBy.Where(s => s != fieldName).ToArray();
            }
        }

        public DataDescription[] GetColumnDataDescriptions()
        {
            return this.Columns.Select(c => c.GetDataDescription()).ToArray();
        }

        [WritableValue]
        public string[] ClientGroupBy
        {
            // Replaces a stored null with an empty array on first read, as ClientSortBy and
            // SubTotals do below.
            get { return this.clientGroupBy ?? (this.clientGroupBy = new string[0]); }
            set
            {
                this.clientGroupBy = value ?? new string[0];
                this.OnPropertyChanged("ClientGroupBy");
            }
        }

        [WritableValue]
        public string[] ClientSortBy
        {
            get { return this.clientSortBy ?? (this.clientSortBy = new string[0]); }
            set
            {
                this.clientSortBy = value ?? new string[0];
                this.OnPropertyChanged("ClientSortBy");
            }
        }

        public bool HasGrouping
        {
            get { return this.ClientGroupBy.Length > 0; }
        }

        [WritableValue]
        public SubCalcFieldDefinition[] SubTotals
        {
            get { return this.subTotals ?? (this.subTotals = new SubCalcFieldDefinition[0]); }
            set
            {
                this.subTotals = value ?? new SubCalcFieldDefinition[0];
                this.OnPropertyChanged("SubTotals");
            }
        }

        public bool HasSubTotals
        {
            get { return this.SubTotals.Length > 0; }
        }

        [WritableValue]
        public ReportGroupLevelInfo[] GroupLevelInfo { get; set; }

        [WritableValue]
        public bool UseMainGroupingInTextViews { get; set; }

        [WritableValue]
        public bool UseAggregationsInTextViews { get; set; }

        [WritableValue]
        public string DefaultColumnGroupName { get; set; }

        [WritableValue]
        public string DefaultColumnSort { get; set; }

        [WritableValue]
        public bool StackedColumns { get; set; }

        [WritableValue]
        public bool? AddColumnsOption { get; set; }

        /// <summary>
        /// True when viewers may add columns to the report.
        /// </summary>
        public bool CanAddColumns
        {
            // A null option counts as not allowed.
            get { return this.AddColumnsOption == true; }
        }

        [WritableValue]
        public bool CanAddMultipleColumns { get; set; }

        [WritableValue]
        public bool? UsePercentageForColumnWidth { get; set; }

        [WritableValue]
        public string ColumnHeadingField { get; set; }

        [WritableValue]
        public string ColumnSubHeadingField { get; set; }

        [WritableValue]
        public string ColumnFlow { get; set; }

        [WritableValue]
        public DataDescription[] RequiredFields { get; set; }

        #endregion

        #region SQL

        public CompositeSelectStatement GetSqlStatement()
        {
            return this.GetSqlStatement(this.Filters.OfType<ISqlReportFilter>());
        }

        /// <summary>
        /// Builds the statement from the given filters in report order: each filter that applies
        /// to what the filters before it built adds its tables and conditions. Filters inside an
        /// And/Or group are applied by their group. Then the fields the report reads are put in the
        /// result set and the report's own order is added.
        /// </summary>
        public CompositeSelectStatement GetSqlStatement(IEnumerable<ISqlReportFilter> filters)
        {
            // Filters are applied in the order given. Each one checks the statement built so far
            // with FilterApplies, so a filter that does not apply to that statement is skipped
            // rather than applied.
            CompositeSelectStatement statement = new CompositeSelectStatement();
            foreach (ISqlReportFilter filter in filters ?? new ISqlReportFilter[0])
            {
                // Members of an And/Or group are skipped here because their group applies them, so
                // each one is applied only once.
                if (filter == null || GroupingReportFilter.InWhereGroup(this, filter))
                    continue;
                if (filter.FilterApplies(statement))
                    filter.Apply(statement);
            }

            // With no tables there is nothing to select from, so the statement is returned without
            // the column fields or the order.
            if (statement.AllTables.Length == 0)
                return statement;

            foreach (ReportColumn column in this.Columns)
            {
                if (column.InlineField == null)
                {
                    if (column.FieldData == null)
                        continue;
                    // A plain column is first matched by table and field. If that call returns
                    // false, it is tried again by field name alone.
                    if (!ReportHelper.VerifyFieldInResultSet(statement, column.FieldData.TableName, column.FieldData.Name))
                        ReportHelper.VerifyFieldInResultSet(statement, column.FieldData.Name);
                }
                else
                {
                    // A calculated column needs the fields its formula reads rather than its own
                    // name, because its value is computed from the row after the query.
                    foreach (string usedField in column.InlineField.GetUsedFields() ?? new string[0])
                        ReportHelper.VerifyFieldInResultSet(statement, usedField);
                }
            }

            // Adds the fields that grouping, subtotals, actions, keys, the matrix, the calendar,
            // tiles and hierarchy read, even when no column shows them.
            foreach (string fieldName in this.GetFieldsReadByViews())
                ReportHelper.VerifyFieldInResultSet(statement, fieldName);

            // The order is added only when some table has the field, so an order field left over
            // from a removed source adds nothing. The field is put in the result set before its
            // OrderBy entry, which is keyed by field and so replaces any earlier direction for it.
            if (!string.IsNullOrEmpty(this.OrderByField) && statement.TablesExistWithField(this.OrderByField))
            {
                ReportHelper.VerifyFieldInResultSet(statement, this.OrderByField);
                statement.OrderBy[this.OrderByField] = this.Order;
            }

            return statement;
        }

        // Fields that views, actions and the matrix read from the rows besides the columns.
        private IEnumerable<string> GetFieldsReadByViews()
        {
            // Empty names are dropped and repeats removed at the end, so settings that were never
            // set add nothing to the statement.
            List<string> fields = new List<string>();
            fields.AddRange(this.ClientGroupBy);
            fields.AddRange(this.SubTotals.Where(s => s != null).Select(s => s.FieldName));
            foreach (IReportFilterActionProvider provider in this.Filters.OfType<IReportFilterActionProvider>())
                fields.AddRange(provider.GetKeyFields() ?? new string[0]);
            foreach (IKeyedReport keyed in this.Filters.OfType<IKeyedReport>())
                fields.Add(keyed.KeyField);
            // Reads the field rather than the property, so building SQL never creates an empty
            // matrix.
            if (this.matrixDefinition != null)
            {
                foreach (AbstractDimension dimension in this.matrixDefinition.RowDefinitions.Concat(this.matrixDefinition.ColDefinitions))
                    fields.AddRange(dimension.GetResultSetFields() ?? new string[0]);
            }
            fields.AddRange((this.CalendarProviders ?? new ICalendarProvider[0]).Where(p => p != null).Select(p => p.FieldName));
            fields.AddRange((this.TileProviders ?? new ITileProvider[0]).Where(p => p != null).Select(p => p.FieldName));
            fields.Add(this.StartDateColumn);
            fields.Add(this.EndDateColumn);
            fields.Add(this.ParentFieldName);
            fields.Add(this.ChildFieldName);
            fields.Add(this.ActionContextIDField);
            return fields.Where(f => !string.IsNullOrEmpty(f)).Distinct();
        }

        [WritableValue]
        public ORMResultOrder Order { get; set; }

        [WritableValue]
        public string OrderByField { get; set; }

        #endregion

        #region Row data

        public DataPair BuildDataPairFromObject(DataRow row, string columnName, string name, Type columnType)
        {
            return this.BuildDataPairFromObject(row, columnName, name, columnType, false);
        }

        /// <summary>
        /// Builds the pair of one cell. For display, an empty cell gets the report's text for null
        /// data when the report overrides it.
        /// </summary>
        public DataPair BuildDataPairFromObject(DataRow row, string columnName, string name, Type columnType, bool forDisplay)
        {
            // The text for null data is applied only when forDisplay is set. Pairs built without
            // it keep their null value.
            DataPair pair = ReportHelper.BuildDataPairForValue(row, columnName, name, columnType);
            if (forDisplay && pair.OutputValue == null && this.OverrideDisplayOfNullValues)
                pair.OutputValue = this.DisplayValueForNullData;
            return pair;
        }

        public DataPair BuildDataPairFromObject(object value, string name, Type columnType)
        {
            return ReportHelper.BuildDataPairFromObject(value, name, columnType);
        }

        /// <summary>
        /// One pair for each column of the row, calculated columns included, named by field.
        /// </summary>
        public DataPair[] BuildDataPairsRootObjects(DataRow row, ReportColumn[] reportColumns)
        {
            List<DataPair> pairs = new List<DataPair>();
            foreach (ReportColumn column in reportColumns ?? new ReportColumn[0])
            {
                // Columns without field data are skipped, and so is a second column on a field
                // that already has a pair. This keeps the names unique, which
                // ToDictionaryRootObjects relies on.
                if (column.FieldData == null || pairs.Exists(p => p.Name == column.FieldData.Name))
                    continue;

                // A calculated column is computed with Calc when the row has no column of its
                // name. If the query already returned such a column, the stored value is read like
                // a plain field. A null row gives a null calculated value.
                if (column.InlineField != null && (row == null || !row.Table.Columns.Contains(column.FieldData.Name)))
                    pairs.Add(this.BuildDataPairFromObject(row == null ? null : column.InlineField.Calc(row), column.FieldData.Name, column.InlineField.DataType));
                else
                    pairs.Add(this.BuildDataPairFromObject(row, column.FieldData.Name, column.FieldData.Name, column.FieldData.DataType));
            }
            return pairs.ToArray();
        }

        public IDictionary<string, object> ToDictionaryRootObjects(DataRow row, ReportColumn[] reportColumns)
        {
            // ToDictionary throws on a repeated key, which cannot happen here because the pairs
            // are built with unique names.
            return this.BuildDataPairsRootObjects(row, reportColumns).ToDictionary(p => p.Name, p => p.OutputValue);
        }

        /// <summary>
        /// The text shown for a value; null shows as the report's text for null data.
        /// </summary>
        public string GetDisplayValue(object value)
        {
            // Both null and DBNull count as empty. Without the override they show as an empty
            // string.
            if (value == null || Convert.IsDBNull(value))
                return this.OverrideDisplayOfNullValues ? this.DisplayValueForNullData : string.Empty;
            return ReportHelper.GetDisplayValueFromRuntimeFilters(value);
        }

        [WritableValue]
        public bool OverrideDisplayOfNullValues { get; set; }

        [WritableValue]
        public string DisplayValueForNullData { get; set; }

        [WritableValue]
        public TimeTranslation TimeTranslation { get; set; }

        [WritableValue]
        public string SpecifiedTimeZone { get; set; }

        #endregion

        #region Views

        [WritableValue]
        public bool ShowDataView { get; set; }

        [WritableValue]
        public bool ShowMatrixView { get; set; }

        [WritableValue]
        public bool ShowRowSummaryView { get; set; }

        [WritableValue]
        public bool ShowBlurbSummaryView { get; set; }

        [WritableValue]
        public bool ShowTextSummaryView { get; set; }

        [WritableValue]
        public bool ShowCellSummaryView { get; set; }

        [WritableValue]
        public bool ShowCalendarSummaryView { get; set; }

        [WritableValue]
        public bool ShowTileView { get; set; }

        [WritableValue]
        public bool ShowHierarchicalView { get; set; }

        [WritableValue]
        public bool ShowColumnsView { get; set; }

        [WritableValue]
        public bool AutoRefreshPreview { get; set; }

        [WritableValue]
        public string ReportDefaultSummary { get; set; }

        [WritableValue]
        public string ReportBlurbSummary { get; set; }

        [WritableValue]
        public string ReportTextSummary { get; set; }

        [WritableValue]
        public string CalendarSummary { get; set; }

        [WritableValue]
        public string DefaultTextViewGroup { get; set; }

        [WritableValue]
        public string DefaultTextViewGroupName { get; set; }

        [WritableValue]
        public TableTemplate CellTemplate { get; set; }

        [WritableValue]
        public TableTemplate SummaryTemplate { get; set; }

        [WritableValue]
        public TableTemplate IntersectionTemplate { get; set; }

        [WritableValue]
        public ReportRuleColor[] RowColorRules { get; set; }

        [WritableValue]
        public bool UseRowColoring { get; set; }

        [WritableValue]
        public double? PreviewWidth { get; set; }

        [WritableValue]
        public double? PreviewHeight { get; set; }

        [WritableValue]
        public double? ActionHeight { get; set; }

        [WritableValue]
        public string TextFilter { get; set; }

        [WritableValue]
        public string ParentFieldName { get; set; }

        [WritableValue]
        public string ChildFieldName { get; set; }

        [WritableValue]
        public ITileProvider[] TileProviders { get; set; }

        #endregion

        #region Calendar

        [WritableValue]
        public ICalendarProvider[] CalendarProviders { get; set; }

        [WritableValue]
        public string PrimaryCalendarProvider { get; set; }

        [WritableValue]
        public bool SelectSpecificCalendarProviders { get; set; }

        [WritableValue]
        public string[] SelectedCalendarProviders { get; set; }

        [WritableValue]
        public bool SpecifyCalendarTimeline { get; set; }

        [WritableValue]
        public string StartDateColumn { get; set; }

        [WritableValue]
        public string EndDateColumn { get; set; }

        [WritableValue]
        public int MaxNumberOfEventsInCell { get; set; }

        /// <summary>
        /// The month the calendar view shows; kept while the report is viewed.
        /// </summary>
        public DateTime CurrentCalendar { get; set; }

        #endregion

        #region Charts and matrix

        [WritableValue]
        public ChartInfo[] Charts
        {
            get { return this.charts ?? (this.charts = new ChartInfo[0]); }
            set
            {
                // Every chart in a new array is linked to this definition; RemoveChart clears that
                // link before dropping the chart.
                this.charts = value ?? new ChartInfo[0];
                foreach (ChartInfo chart in this.charts.Where(c => c != null))
                    chart.ReportDefinition = this;
                this.OnPropertyChanged("Charts");
            }
        }

        public void AddChart(ChartInfo chart)
        {
            if (chart == null)
                throw new ArgumentNullException("chart");
            // Adding goes through the setter, so the new chart is linked and the listeners are
            // told.
            this.Charts = this.Charts.Concat(new[] { chart }).ToArray();
        }

        public void RemoveChart(ChartInfo chart)
        {
            if (chart == null)
                return;
            chart.ReportDefinition = null;
            this.Charts = this.Charts.Where(c => c != chart).ToArray();
        }

        [WritableValue]
        public MatrixDefinition MatrixDefinition
        {
            // Reading this property creates and keeps an empty matrix. Code that only needs to
            // check for one should use HasMatrixDefintion, which reads the field.
            get { return this.matrixDefinition ?? (this.matrixDefinition = new MatrixDefinition()); }
            set
            {
                this.matrixDefinition = value;
                this.OnPropertyChanged("MatrixDefinition");
            }
        }

        /// <summary>
        /// True when the matrix has at least one row or column dimension.
        /// </summary>
        public bool HasMatrixDefintion
        {
            get
            {
                // A matrix that exists but has no dimensions counts as absent.
                return this.matrixDefinition != null &&
                    (this.matrixDefinition.RowDefinitions.Length > 0 || this.matrixDefinition.ColDefinitions.Length > 0);
            }
        }

        [WritableValue]
        public bool ShowIntersectionData { get; set; }

        [WritableValue]
        public bool LimitMatrixRowsAndColumns { get; set; }

        [WritableValue]
        public int MatrixMaximumRows { get; set; }

        [WritableValue]
        public int MatrixMaximumColumns { get; set; }

        #endregion

        #region Grid

        [WritableValue]
        public ReportGridStyles ReportGridType { get; set; }

        [WritableValue]
        public ReportGridStyles RuntimeFiltersDisplayMode { get; set; }

        [WritableValue]
        public GridIconType GridIconType { get; set; }

        [WritableValue]
        public bool IsAlternateRowsBackground { get; set; }

        [WritableValue]
        public SelectedRowsStyle SelectedRowsStyle { get; set; }

        [WritableValue]
        public NewGridActionType NewGridActionType { get; set; }

        [WritableValue]
        public string ActionButtonName { get; set; }

        [WritableValue]
        public bool IsRowNumerationEnable { get; set; }

        [WritableValue]
        public bool ShowSelectedRowIndicator { get; set; }

        [WritableValue]
        public GridRowClickActionType RowLeftClickActionType { get; set; }

        [WritableValue]
        public GridRowClickActionType RowRightClickActionType { get; set; }

        [WritableValue]
        public bool IsGroupingEnable { get; set; }

        [WritableValue]
        public bool IsSortingEnable { get; set; }

        [WritableValue]
        public ShowGroupTitleReportOptions ShowGroupTitle { get; set; }

        [WritableValue]
        public bool IsGridStretchModeEnable { get; set; }

        [WritableValue]
        public RightSideIndicatorOptions RightIndicatorDisplay { get; set; }

        [WritableValue]
        public bool ShowActionsOnRightClick { get; set; }

        [WritableValue]
        public bool IsDraggable { get; set; }

        [WritableValue]
        public bool IsEditable { get; set; }

        [WritableValue]
        public bool HideIsEditableProperty { get; set; }

        [WritableValue]
        public bool UsePaging { get; set; }

        [WritableValue]
        public int RowsPerPage { get; set; }

        [WritableValue]
        public InMemoryPaginationOptions InMemoryPaginationOptions { get; set; }

        [WritableValue]
        public bool SelectRowFromParameter { get; set; }

        [WritableValue]
        public string SelectRowParamterName { get; set; }

        [WritableValue]
        public string SelectionBusMappingColumnFieldName { get; set; }

        #endregion

        #region Drill down, runtime filters and actions

        [WritableValue]
        public bool OverrideDrillDownTitle { get; set; }

        [WritableValue]
        public string DrillDownTitle { get; set; }

        [WritableValue]
        public bool OverrideDrillDownReportTitle { get; set; }

        [WritableValue]
        public string DrillDownReportTitle { get; set; }

        [WritableValue]
        public bool OverrideRunTimeFilterDialogTitle { get; set; }

        [WritableValue]
        public string RuntimeFilterDialogTitle { get; set; }

        [WritableValue]
        public bool OverrideActionContext { get; set; }

        [WritableValue]
        public string ActionContextType { get; set; }

        [WritableValue]
        public string ActionContextIDField { get; set; }

        [WritableValue]
        public ReportGroupActionBehavior GroupActionBehavior { get; set; }

        [WritableValue]
        public FlowGroupAction[] FlowGroupActions { get; set; }

        [WritableValue]
        public ReportOutputHandlerData[] OutputHandlers { get; set; }

        [WritableValue]
        public bool HideDefaultOutputHandling { get; set; }

        [WritableValue]
        public string DefaultExcelTemplateId { get; set; }

        [WritableValue]
        public ReportAuditSettings AuditExecution { get; set; }

        #endregion

        #region Integration, API and snapshots

        [WritableValue]
        public IntegrationType IntegrationType { get; set; }

        [WritableValue]
        public ServiceDataFormat ServiceDataFormat { get; set; }

        [WritableValue]
        public ServiceReferenceType ServiceReferenceType { get; set; }

        [WritableValue]
        public bool GenerateRunApi { get; set; }

        [WritableValue]
        public string GeneratedReportApiName { get; set; }

        [WritableValue]
        public string GeneratedServiceName
        {
            get
            {
                // Like flows, reports share one API service unless another is named.
                if (string.IsNullOrEmpty(this.generatedServiceName))
                    this.generatedServiceName = "APIService";
                return this.generatedServiceName;
            }
            set
            {
                // An empty value is stored as given and becomes the default name on the next read.
                // Any other name is passed through StripInvalidCharactersFromVariableName first.
                this.generatedServiceName = string.IsNullOrEmpty(value) ? value : StringUtils.StripInvalidCharactersFromVariableName(value);
            }
        }

        [WritableValue]
        public bool GenerateRunStep { get; set; }

        [WritableValue]
        public string GeneratedDataTypeName { get; set; }

        /// <summary>
        /// The namespace of the data structure generated for the report's rows.
        /// </summary>
        [WritableValue]
        public string ReportNamespace
        {
            get
            {
                // An empty namespace reads as 'Reports'. For example, a type name of SalesRow
                // gives the full name Reports.SalesRow.
                if (string.IsNullOrEmpty(this.reportNamespace))
                    this.reportNamespace = "Reports";
                return this.reportNamespace;
            }
            set { this.reportNamespace = value; }
        }

        public string FullGeneratedDatatypeName
        {
            get
            {
                // Without a type name the full name is null rather than a bare namespace.
                if (string.IsNullOrEmpty(this.GeneratedDataTypeName))
                    return null;
                return this.ReportNamespace + "." + this.GeneratedDataTypeName;
            }
        }

        /// <summary>
        /// Set when the generated structure has to be rebuilt at the next save.
        /// </summary>
        [WritableValue]
        public bool NeedUpdateStructure { get; set; }

        [WritableValue]
        public bool EnableSnapshot { get; set; }

        [WritableValue]
        public bool TakeSnapshotOnSchedule { get; set; }

        [WritableValue]
        public bool SnapshotScheduleStartImmediately { get; set; }

        [WritableValue]
        public DateTime SnapshotScheduleStartOn { get; set; }

        [WritableValue]
        public byte SnapshotScheduleHours { get; set; }

        [WritableValue]
        public byte SnapshotScheduleMinutes { get; set; }

        [WritableValue]
        public byte SnapshotScheduleDays { get; set; }

        #endregion

        #region Behavior

        public void SetReportBehavior(Type behaviorType)
        {
            // The type is checked before its name is stored, so a name set through this method
            // always belongs to a behavior type.
            if (behaviorType == null)
                throw new ArgumentNullException("behaviorType");
            if (!typeof(IReportBehavior).IsAssignableFrom(behaviorType))
                throw new ArgumentException(string.Format("{0} is not a report behavior", behaviorType.FullName), "behaviorType");

            // Only the full name is kept, because that is the value written. The cached instance
            // is dropped so the next GetReportBehavior creates one of the new type.
            this.reportBehaviorType = behaviorType.FullName;
            this.behavior = null;
        }

        [WritableValue]
        public string ReportBehaviorType
        {
            get { return this.reportBehaviorType; }
            set
            {
                // Unlike SetReportBehavior, this setter accepts any name without checking it.
                // Dropping the cached instance makes the next read resolve the new name.
                this.reportBehaviorType = value;
                this.behavior = null;
            }
        }

        /// <summary>
        /// The behavior decides which views and data sources the designer may add; without one the
        /// default report behavior applies.
        /// </summary>
        public IReportBehavior GetReportBehavior()
        {
            // The instance is created once and kept until the type name changes. An empty name, or
            // one that resolves to no type, falls back to DefaultReportBehavior.
            if (this.behavior != null)
                return this.behavior;

            Type behaviorType = string.IsNullOrEmpty(this.reportBehaviorType) ? null : TypeUtilities.FindTypeByFullName(this.reportBehaviorType, false);
            if (behaviorType == null)
                this.behavior = new DefaultReportBehavior();
            else
                this.behavior = (IReportBehavior)Activator.CreateInstance(behaviorType);
            return this.behavior;
        }

        /// <summary>
        /// Each permission asks the current behavior, which is created on first use.
        /// </summary>
        public bool CanAddDataSource { get { return this.GetReportBehavior().CanAddDataSource; } }
        public bool CanRemoveDataSource { get { return this.GetReportBehavior().CanRemoveDataSource; } }
        public bool CanAddMatrixView { get { return this.GetReportBehavior().CanAddMatrixView; } }
        public bool CanAddRowSummaryView { get { return this.GetReportBehavior().CanAddRowSummaryView; } }
        public bool CanAddBlurbSummaryView { get { return this.GetReportBehavior().CanAddBlurbSummaryView; } }
        public bool CanAddTextSummaryView { get { return this.GetReportBehavior().CanAddTextSummaryView; } }
        public bool CanAddCellSummaryView { get { return this.GetReportBehavior().CanAddCellSummaryView; } }
        public bool CanAddCalendarSummaryView { get { return this.GetReportBehavior().CanAddCalendarSummaryView; } }
        public bool CanAddTileView { get { return this.GetReportBehavior().CanAddTileView; } }
        public bool CanAddChartView { get { return this.GetReportBehavior().CanAddChartView; } }

        #endregion

        #region Validation and storage

        public ReportValidationInfo ValidateData()
        {
            // A generated data type is needed when a run API, a run step or snapshots are enabled.
            bool needsGeneratedType = this.GenerateRunApi || this.GenerateRunStep || this.EnableSnapshot;
            // Filters are valid only when none is null or failed to load and every custom filter
            // accepts this report. The data type name is checked only when one is needed, and a
            // null or empty result from ValidateDataTypeName counts as valid. Snapshots also need
            // a type name that is not blank.
            return new ReportValidationInfo()
            {
                FiltersAreValid = this.Filters.All(f => f != null && !(f is InvalidDataSource)) &&
                    this.Filters.OfType<ICustomFilter>().All(f => f.Applies(this)),
                HasValidName = !string.IsNullOrWhiteSpace(this.ReportName),
                HasColumns = this.Columns.Length > 0,
                HasValidGeneratedDataType = !needsGeneratedType || string.IsNullOrEmpty(StringUtils.ValidateDataTypeName(this.GeneratedDataTypeName)),
                HasValidSnapshotTypeName = !this.EnableSnapshot || !string.IsNullOrWhiteSpace(this.GeneratedDataTypeName)
            };
        }

        /// <summary>
        /// The folder the report is registered in.
        /// </summary>
        public string GetReportFolderId()
        {
            if (string.IsNullOrEmpty(this.RegistrationID))
                return null;
            // A registration that is not found leaves the folder id null.
            ElementRegistration registration = new ORM<ElementRegistration>().Fetch(this.RegistrationID, false, false);
            return registration?.EntityFolderID;
        }

        /// <summary>
        /// Writes the definition back into its element registration.
        /// </summary>
        public void SaveReport()
        {
            // A definition without a registration cannot be saved; this check runs before any
            // storage access.
            if (string.IsNullOrEmpty(this.RegistrationID))
                throw new LoggedException("The report has no registration to be saved in.");

            ORM<ElementRegistration> orm = new ORM<ElementRegistration>();
            ElementRegistration registration = orm.Fetch(this.RegistrationID, false, false);
            if (registration == null)
                throw new LoggedException(string.Format("ElementRegistration '{0}' was not found", this.RegistrationID));

            // The timestamp is set before serializing so that the stored copy carries it.
            this.Timestamp = DateTime.UtcNow.Ticks;
            registration.SetData(ObjectGraphSerializer.Serialize(this));
            orm.Store(registration);

            // The snapshot setup and the cache invalidation run only after Store returns; if
            // saving throws, neither runs.
            this.AfterSave();
            ReportHelper.InvalidateCachedReportDefinition(this);
        }

        /// <summary>
        /// Keeps the snapshot registration of the report in step with its snapshot setting.
        /// </summary>
        public void AfterSave()
        {
            if (string.IsNullOrEmpty(this.RegistrationID))
                return;
            // Runs with the current user's context. A definition without a registration is
            // skipped, since no snapshot can be tied to it.
            ReportSnapshotService.Instance.SetReportSnapshot(UserContextHolder.GetCurrent(), this, this.RegistrationID);
        }

        /// <summary>
        /// The entities a report needs when it is exported: the flows and rules its filters,
        /// columns, colour rules, calculated fields and output handlers use.
        /// </summary>
        public IORMEntity[] GetExportEntities(IORMEntity[] entities)
        {
            List<IORMEntity> result = new List<IORMEntity>();
            // Gathers every part that may reference other entities, then lets each exportable part
            // name its own. Parts that are not IExportable are passed over by OfType.
            List<object> parts = new List<object>();
            parts.AddRange(this.Filters);
            parts.AddRange(this.BaseView ?? new IReportFilter[0]);
            parts.AddRange(this.RowColorRules ?? new ReportRuleColor[0]);
            parts.AddRange(this.Charts);
            foreach (ReportColumn column in this.Columns)
            {
                parts.AddRange(column.ColorRules ?? new ReportRuleColor[0]);
                if (column.InlineField != null)
                    parts.Add(column.InlineField);
            }

            foreach (IExportable exportable in parts.OfType<IExportable>())
                result.AddRange(exportable.GetExportEntities(entities) ?? new IORMEntity[0]);

            DynamicORM orm = new DynamicORM();
            // Output handlers and group actions refer to flows only by id, so their registrations
            // are fetched here. Null entries, empty ids and repeated ids are skipped, and an id
            // with no registration adds nothing.
            IEnumerable<string> flowIds = (this.OutputHandlers ?? new ReportOutputHandlerData[0]).Select(h => h?.HandlerFlowId)
                .Concat((this.FlowGroupActions ?? new FlowGroupAction[0]).Select(a => a?.GroupActionFlow));
            foreach (string flowId in flowIds.Where(id => !string.IsNullOrEmpty(id)).Distinct())
            {
                IORMEntity registration = orm.Fetch(typeof(ElementRegistration), flowId, false, false);
                if (registration != null)
                    result.Add(registration);
            }

            // Drops nulls returned by the parts. Distinct removes entities that are the same
            // object or compare equal.
            return result.Where(e => e != null).Distinct().ToArray();
        }

        #endregion

        protected virtual void OnPropertyChanged(string propertyName)
        {
            // The null-conditional call raises the event only when a handler is attached.
            this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
