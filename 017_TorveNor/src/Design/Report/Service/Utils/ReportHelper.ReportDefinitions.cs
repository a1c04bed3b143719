using TorveNor.Data.Caching;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Linq;
using System.Reflection;
using TorveNor.ServiceLayer.Services;
using TorveNor.ServiceLayer.Services.ContextData;
using TorveNor.Utilities.Data;
using TorveNor.Utilities.Logging;
using TorveNor.Utilities;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.ServiceLayer.Services.ConfigurationStorage;
using TorveNor.Data.ORMapper;
using TorveNor.Design.ConfigurationStorage;
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.ServiceLayer.Services.Scheduling;
using TorveNor.Data.Utilities;
using TorveNor.ServiceLayer.Services.Accounts;
using TorveNor.Design.Report.Service.Comunication;
using TorveNor.Design.Report;
using TorveNor.Design.Report.Service.Attributes;
using TorveNor.ServiceLayer;
using Group = TorveNor.ServiceLayer.Services.Accounts.Group;
using TorveNor.Design.Properties;
using TorveNor.Design.Properties.Internal;

namespace TorveNor.Design.Report.Service.Utils
{
    public static partial class ReportHelper
    {
        /// <summary>
        /// Builds and returns all <see cref="ReportRow"/> 
        /// for the rows in the <paramref name="rows"/> array.
        /// </summary>
        /// <param name="columns">Array with <see cref="ReportColumnInfo"/> to build <see cref="DataPair"/>.</param>
        /// <param name="rows">The array of rows to build.</param>
        /// <param name="startIndex">The first row to build.</param>
        /// <param name="count">The index after the last row to build.</param>
        /// <param name="actionProviders">Providers to get <see cref="EntityReportAction"/>s for a single row.</param>
        /// <param name="summaryText">The preview text for a row returned by <see cref="ReportDefinition.SummaryText"/>.</param>
        /// <returns>An enumeration of <see cref="ReportRow"/> objects build from the <paramref name="rows"/></returns>
        /// <remarks>This method build <see cref="ReportRow"/> one by one and returns them as an enumeration.
        /// This way there's no need to build a rows array of all the data in memory at once.</remarks>
        static IEnumerable<ReportRow> BuildReportRows(ReportColumnInfo[] columns, DataRow[] rows, int startIndex, int count, IEnumerable<IReportFilterActionProvider> actionProviders, string summaryText, ReportDefinition report)
        {
            // Despite its name, count is an exclusive end index, not a number of rows, so rows
            // startIndex up to count - 1 are built. A call with startIndex 20 and count 30 yields
            // ten rows; when count is not above startIndex, nothing is yielded.
            for (int i = startIndex; i < count; i++)
            {
                var reportRow = new ReportRow();
                var data = new List<DataPair>();
                var row = rows[i];

                foreach (ReportColumnInfo column in columns)
                {
                    // A column type name that cannot be resolved is passed on as it stands, and
                    // SetValue returns the value unconverted when the type is null.
                    AddWithDuplicateCheck(report.BuildDataPairFromObject(row, column.FieldName, column.FieldName,
                        TypeUtilities.FindTypeByFullName(column.FullTypeName, true)), data);
                }
                reportRow.Data = data.ToArray();

                if (actionProviders != null)
                {
                    // The array starts empty so that Concat has a source when the first provider
                    // is added. A row with a provider list that yields nothing still gets an empty
                    // array, while a null provider list leaves EntityActions unset.
                    reportRow.EntityActions = new EntityReportAction[0];

                    foreach (IReportFilterActionProvider entityActionProvider in actionProviders)
                    {
                        reportRow.EntityActions = reportRow.EntityActions.Concat(entityActionProvider.GetEntities(row)).ToArray();
                    }

                    // Several providers can return the same action for one row, so duplicates are
                    // removed. This uses the default equality of EntityReportAction.
                    IEnumerable<EntityReportAction> distinctActions = reportRow.EntityActions.Distinct();

                    reportRow.EntityActions = distinctActions.ToArray();
                }

                if (!string.IsNullOrEmpty(summaryText))
                {
                    // The merge dictionary is keyed by data pair name, so ToDictionary throws if
                    // two pairs share a name. The pairs therefore have to go through
                    // AddWithDuplicateCheck above.
                    reportRow.PreviewText = MergeDataUtility.GetRawMergedString(summaryText, reportRow.Data.ToDictionary(dp => dp.Name, dp => dp.OutputValue));
                }

                // Rows are built lazily, one per iteration, so the caller never holds the whole
                // page in memory. Any exception from a provider or the merge is raised during
                // enumeration, not when this method is called.
                yield return reportRow;
            }
        }

        /// <summary>
        /// Returns the column value for the row.
        /// </summary>
        /// <param name="row">The <see cref="DataRow"/> to provide the column value.</param>
        /// <param name="columnName">The column name ot return the valuse for.</param>
        /// <returns>The column value or <see cref="DBNull.Value"/> if the column value is NULL.</returns>
        /// <remarks>This is just a helper method to access a column value of a <see cref="ReportDataRow"/>.</remarks>
        public static object GetDataRowValue(DataRow row, string columnName)
        {
            object value = DBNull.Value;

            if (row != null)
            {
                // A ReportDataRow resolves the column itself, so the Contains check below is
                // skipped for it. Its handling of unknown or empty column names is left to its
                // GetValue.
                if (row is ReportDataRow dataRecordRow)
                {
                    value = dataRecordRow.GetValue(columnName);
                }
                else
                {
                    // For a plain DataRow, an empty or unknown column name gives DBNull.Value
                    // instead of throwing.
                    if (!(string.IsNullOrEmpty(columnName)) && row.Table.Columns.Contains(columnName))
                    {
                        value = row[columnName];
                    }
                }
            }
            return value;
        }

        /// <summary>
        /// Creates a DataPair for a value from a <see cref="DataRow"/>.
        /// </summary>
        /// <param name="row">The <see cref="DataRow"/> object to return the data from.</param>
        /// <param name="columnName">The column name for <see cref="GetDataRowValue"/>.</param>
        /// <param name="name">The name of the data pair to build.</param>
        /// <param name="columnType">The <see cref="Type"/> for <see cref="ReportHelper.SetValue"/>.</param>
        /// <returns>A <see cref="DataPair"/> for the returned value.</returns>
        public static DataPair BuildDataPairForValue(DataRow row, string columnName, string name, Type columnType)
        {
            return BuildDataPairFromObject(GetDataRowValue(row, columnName), name, columnType);
        }

        /// <summary>
        /// Builds a <see cref="DataPair"/> from an object.
        /// </summary>
        /// <param name="value">Tha value to be passed to the <see cref="DataPair.OutputValue"/>.</param>
        /// <param name="name">THe of the created <see cref="DataPair"/>.</param>
        /// <param name="columnType">The <see cref="Type"/> for <see cref="ReportHelper.SetValue"/>.</param>
        /// <returns>A <see cref="DataPair"/> for the returned value.</returns>
        public static DataPair BuildDataPairFromObject(object value, string name, Type columnType)
        {
            DataPair newPair = new DataPair()
            {
                Name = name,
                OutputValue = null
            };

            // DBNull becomes a null OutputValue, so callers never see DBNull in a DataPair.
            if (!Convert.IsDBNull(value))
            {
                newPair.OutputValue = SetValue(columnType, value);
            }

            log.Debug("DataPair {0} = {1}", newPair.Name, newPair.OutputValue);

            return newPair;
        }

        /// <summary>
        /// Converts an <see cref="object"/> to the specified <see cref="Type"/>.
        /// </summary>
        /// <param name="targetType">The desired <see cref="Type"/>.</param>
        /// <param name="value">The value to be converted.</param>
        public static object SetValue(Type targetType, object value)
        {
            // The order of these checks matters. Null passes through unchanged, a missing target
            // type means no conversion, and an exact type match returns the value as it is.
            if (value == null) { return null; }
            if (targetType == null) { return value; }
            if (targetType.Equals(value.GetType())) { return value; }

            // A value that is already the underlying type of a Nullable target, such as an int for
            // int?, is returned without conversion, because a boxed int and a boxed int? are the
            // same.
            if (targetType.IsNullable() && Nullable.GetUnderlyingType(targetType).Equals(value.GetType())) { return value; }

            TypeConverter converter = TypeDescriptor.GetConverter(targetType);
            if (converter != null && converter.CanConvertFrom(value.GetType()))
            {
                // When the converter claims it can convert from the type but rejects this
                // particular value, the original value is returned rather than throwing.
                if (converter.IsValid(value))
                {
                    return converter.ConvertFrom(value);
                }
                return value;
            }

            // Ticks held as a long are turned into a TimeSpan, for example 600000000 ticks gives 1
            // minute. This is only reached when the TimeSpan converter cannot convert from long.
            if (targetType == typeof(TimeSpan) && value.GetType() == typeof(long))
            {
                return TimeSpan.FromTicks((long)value);
            }

            // The conversion target here is the value's own type, not targetType, so in effect any
            // value that reaches this point is returned unconverted.
            return Convert.ChangeType(value, value.GetType(), null);
        }

        /// <summary>
        /// The definition of the Report
        /// </summary>
        /// <param name="user">The users context</param>
        /// <param name="elementRegistrationtID">The element registration id of the report.</param>
        /// <returns>The definition of the Report</returns>
        internal static ReportDefinitionInfo GetReportDefinitionInfo(AbstractUserContext user, string elementRegistrationtID)
        {
            if (elementRegistrationtID == null)
            {
                throw new LoggedException("Report Id cannot be null");
            }

            ElementRegistration er = DaltaBex.ConfigSerivce.GetByID(user, elementRegistrationtID);
            if (er == null)
            {
                throw new LoggedException(string.Format("ElementRegistration '{0}' was not found", elementRegistrationtID));
            }

            if (!er.ElementAttribute.Contains(ElementType.Report))
            {
                throw new LoggedException("elementregistration is not a report");
            }

            // A failure while loading the configuration data is logged and rethrown, so no
            // definition without deserialized content is returned or cached.
            byte[] buffer = null;
            try
            {
                buffer = DaltaBex.ConfigSerivce.GetConfigurationData(user, elementRegistrationtID);
            }
            catch (Exception exc)
            {
                log.Warn(exc, "Error loading report configuration data");
                throw;
            }

            return new ReportDefinitionInfo()
            {
                ElementRegistration = er,
                Buffer = buffer
            };
        }

        internal static ReportDefinition LoadReport(AbstractUserContext userContext, string elementRegistrationId, string folderId, ReportViewConfiguration configuration)
        {
            string key = null;

            ReportDefinition report = null;

            // A stored per-user definition is only looked up when grid settings are saved for this
            // view. Otherwise, or when nothing is stored, the shared definition is loaded with
            // cached set to false, so a fresh copy is always returned.
            if (configuration != null && configuration.SaveGridSettings)
            {
                key = ReportViewContext.GetSettingsKey(userContext.GetAccount(), elementRegistrationId, folderId, configuration);
            }

            if (key != null)
            {
                report = ReportViewContext.GetStoredReportDefinitionByKey(userContext.GetAccount(), key);
                if (report == null)
                {
                    report = LoadReport(userContext, elementRegistrationId, false);
                }
            }
            else
            {
                report = LoadReport(userContext, elementRegistrationId, false);
            }

            return report;
        }

        /// <summary>
        /// Opends the Decision Report
        /// </summary>
        /// <param name="user">User context</param>
        /// <param name="elementRegistrationtID">The element Registrationt ID</param>
        /// <returns>The deserialized decisionns report.</returns>
        internal static ReportDefinition LoadReport(AbstractUserContext user, string elementRegistrationtID)
        {
            return LoadReport(user, elementRegistrationtID, true);
        }

        /// <summary>
        /// Opends the Decision Report
        /// </summary>
        /// <param name="user">User context</param>
        /// <param name="elementRegistrationId">The element Registrationt ID</param>
        /// <returns>The deserialized decisionns report.</returns>
        internal static ReportDefinition LoadReport(AbstractUserContext user, string elementRegistrationId, bool cached)
        {
            // The cache key is just the registration id, so both LoadReport paths share one cache
            // entry per report.
            String key = elementRegistrationId;

            ReportDefinition report = new ReportDefinition();
            ReportDefinitionInfo reportDefinition = LocalCaches.ReportingCache.Get(key);

            if (reportDefinition == null)
            {
                reportDefinition = GetReportDefinitionInfo(user, elementRegistrationId);
            }
            else
            {
                // A cache hit returns the same shared ReportDefinition instance to every caller,
                // so callers must not modify it. When cached is false, the cached buffer is
                // deserialized again into a new instance.
                if (cached && reportDefinition.Definition != null)
                {
                    return reportDefinition.Definition;
                }
            }

            if (reportDefinition != null)
            {
                if (ArrayUtilities.IsNotEmpty(reportDefinition.Buffer))
                {
                    try
                    {
                        ObjectGraphSerializer.Deserialize(reportDefinition.Buffer, report, DataGraph.ReferenceUpdatePolicy.ForceUpdate);
                    }
                    catch (Exception exc)
                    {
                        throw new LoggedException($"Cannot open report {reportDefinition.ElementRegistration.Name}.", exc);
                    }
                }

                report.ReportName = reportDefinition.ElementRegistration.Name;
                report.ReportDescription = reportDefinition.ElementRegistration.EntityDescription;
                report.RegistrationID = elementRegistrationId;

                // A report that allows adding columns is never stored as a shared instance, since
                // each viewer may change its columns. Its buffer is still cached, though, so it is
                // deserialized each time.
                cached &= !report.CanAddColumns;

                if (cached)
                {
                    reportDefinition.Definition = report;
                }

                // This always writes back, which refreshes the entry even when it came from the
                // cache.
                LocalCaches.ReportingCache.Put(key, reportDefinition);
            }
            return report;
        }

        /// <summary>
        /// Opens the definition of the <see cref="ReportDesignDefinition"/>.
        /// </summary>
        /// <param name="user">The user context.</param>
        /// <param name="elementRegistrationId">The element registration id of the report.</param>
        /// <returns>The new instance of <see cref="ReportDesignDefinition"/> which definition is restored from the stored <see cref="ReportDefinition"/>.</returns>
        internal static ReportDesignDefinition LoadReportDesignDefinition(AbstractUserContext user, string elementRegistrationId, out bool cached)
        {
            String key = elementRegistrationId;

            ReportDesignDefinition report = new ReportDesignDefinition();
            ReportDefinitionInfo reportDefinition = LocalCaches.ReportingDesignCache.Get(key);
            // The out flag tells the caller whether the buffer came from the design cache. A fresh
            // ReportDesignDefinition is deserialized on every call, so instances are never shared.
            cached = reportDefinition != null;

            if (reportDefinition == null)
            {
                reportDefinition = GetReportDefinitionInfo(user, elementRegistrationId);
            }

            if (reportDefinition != null)
            {
                if (ArrayUtilities.IsNotEmpty(reportDefinition.Buffer))
                {
                    try
                    {
                        ObjectGraphSerializer.Deserialize(reportDefinition.Buffer, report, DataGraph.ReferenceUpdatePolicy.ForceUpdate);
                    }
                    catch (Exception exc)
                    {
                        throw new LoggedException($"Cannot open report {reportDefinition.ElementRegistration.Name}.", exc);
                    }
                }

                if (report != null)
                {
                    report.ReportName = reportDefinition.ElementRegistration.Name;
                    report.ReportDescription = reportDefinition.ElementRegistration.EntityDescription;
                    report.RegistrationID = elementRegistrationId;

                    // Integration is forced to None when the registration forbids REST API calls,
                    // whatever the stored definition says.
                    if (!reportDefinition.ElementRegistration.AllowRESTAPICalls)
                    {
                        report.IntegrationType = IntegrationType.None;
                    }
                }
            }

            // The entry is only written on a miss, so a cached entry stays until
            // InvalidateCachedReportDefinition removes it.
            if (!cached)
            {
                LocalCaches.ReportingDesignCache.Put(key, reportDefinition);
            }

            return report;
        }

        /// <summary>
        /// Takes the report contextId
        /// and returns a report in memory if it not finds it in registry
        /// It goes and gets it from the reportViewService
        /// </summary>
        /// <param name="reportContextID">The context ID of a report</param>
        /// <returns>the defintion of the selected report in memory</returns>
        internal static ReportDefinition GetReport(string reportContextID)
        {
            ReportDefinition report = InMemoryRegistration.GetObjectFromRegistration(reportContextID) as ReportDefinition;

            if (report == null)
            {
                report = ReportViewService.Instance.GetReportDefinitionByContextId(reportContextID);
            }

            return report;
        }

        /// <summary>
        /// Allows a cache to be invalidated so the next retrieval will pick up a new definition
        /// </summary>
        /// <param name="reportDefinition">The determination of a report</param>
        internal static void InvalidateCachedReportDefinition(ReportDefinition reportDefinition)
        {
            // Both the view cache and the design cache are keyed by the registration id, and both
            // have to be cleared, otherwise one of them keeps serving the old definition.
            LocalCaches.ReportingCache.Remove(reportDefinition.RegistrationID);
            LocalCaches.ReportingDesignCache.Remove(reportDefinition.RegistrationID);
        }

        /// <summary>
        /// Returns the <see cref="IDatabaseServer"/> used by the provided <paramref name="report"/>.
        /// </summary>
        /// <param name="report">The report to return the  <see cref="IDatabaseServer"/> for.</param>
        /// <returns>The <see cref="IDatabaseServer"/> used by the <paramref name="report"/>.</returns>
        internal static IDatabaseServer GetDatabaseServerForReport(ReportDefinition report)
        {
            // Only an external data driver gets its own server built from the driver and
            // connection string. Every other report goes through DynamicORM.
            if (report.DatabaseDriver is ExternalDataDriver)
            {
                return new ExternalDatabaseServer(report.DatabaseDriver.Driver, report.DatabaseDriver.ConnectionString);
            }
            return new DynamicORM();
        }

        /// <summary>
        /// Returns true if the current user is allowed to edit the hidden filters which are generated by the dashboard.
        /// </summary>
        /// <param name="userContext">The context to return the permission for.</param>
        /// <param name="filter">The filter of the permission to be returned.</param>
        /// <returns>True if the provided user can edit the report filter, otherwise false.</returns>
        internal static bool CanUserEditGeneratedReportFilters(AbstractUserContext userContext, IReportFilter filter)
        {
            if (filter == null || filter.Report == null)
            {
                return false;
            }

            // Administrators may always edit. Other users are refused when no designer settings
            // exist, and also when RequirePermissionsForUnrestrictedReporting is off. In that case
            // the final return false applies.
            if (userContext.GetAccount().IsAdministrator())
            {
                return true;
            }
            else
            {
                DesignerSettings setting = ModuleSettingsAccessor<DesignerSettings>.GetSettings();

                if (setting == null)
                {
                    return false;
                }
                else if (setting.RequirePermissionsForUnrestrictedReporting)
                {

                    string[] groupIds = setting.GroupsWithUnrestricedPermissions;

                    Group[] userGroups = userContext.GetAccount().GetGroupsForCurrentAccount();

                    for (int i = 0; i < userGroups.Length; i++)
                    {
                        Group userGroup = userGroups[i];

                        // A user gets permission when any of their groups has its id listed in
                        // GroupsWithUnrestricedPermissions. The list must not hold null entries,
                        // because Equals is called on each id.
                        if (!string.IsNullOrWhiteSpace(groupIds.FirstOrDefault(id => id.Equals(userGroup.GroupId))))
                            return true;
                    }
                }
            }

            return false;
        }
        /// <summary>
        /// Counts the number of records from a <see cref="ReportDefinition"/> that utilizes the custom data source
        /// </summary>
        /// <param name="reportViewContext">report view context</param>
        /// <returns>Number of records</returns>
        internal static int CountRecordsForCustomDataSource(ReportViewContext reportViewContext)
        {
            // Filter values from the configuration or the page context are pushed into the filters
            // before counting, so the count matches the filtered view.
            if (reportViewContext.Configuration.FilterValues.IsNotEmpty() || 
                !string.IsNullOrWhiteSpace(reportViewContext.Configuration.PageContextId))
            {
                ApplyFilterValues(reportViewContext.Filters, reportViewContext.Configuration.FilterValues,
                    reportViewContext.Configuration.PageContextId);
            }

            DataTable tbl = null;
            // fetch data from the custom data source with defined filters and sorting
            foreach (ICustomReportDataSource ds in reportViewContext.ReportDefinition.GetCustomDataSources())
            {
                // append the custom data to the database results.
                tbl = ds.GetData(tbl, reportViewContext.Filters.ToArray(), reportViewContext?.Configuration?.RowsPerPage, 0);

                // filters that were not applied by the datasource are applied manually
                tbl = RunCustomFilters(reportViewContext.Filters, tbl, true);
            }

            // When there are no custom data sources, or every one returns null, the count is 0.
            return tbl?.Rows.Count ?? 0;
        }

        /// <summary>
        /// Counts the records of a report
        /// </summary>
        /// <param name="reportViewContext">report view context</param>
        /// <returns>record count</returns>
        internal static int CountRecordsForDataSource(ReportViewContext reportViewContext)
        {
            int recordCount = 0;

            if (reportViewContext.Configuration.FilterValues.IsNotEmpty() || 
                !string.IsNullOrWhiteSpace(reportViewContext.Configuration.PageContextId))
            {
                ApplyFilterValues(reportViewContext.Filters, reportViewContext.Configuration.FilterValues, reportViewContext.Configuration.PageContextId);
            }

            ReportDefinition report = reportViewContext.ReportDefinition;

            var sqlStatement = report.GetSqlStatement(reportViewContext.Filters.OfType<ISqlReportFilter>());

            IDatabaseServer dbServer = GetDatabaseServerForReport(report);

            // IsolationLevel.Chaos is used for this read-only count. The transaction is always
            // committed in the finally block, even if the fill throws, so it is never left open.
            IDbConnection conn = dbServer.StartTransaction(IsolationLevel.Chaos, "CountReport").ReadConnection;
            
            if (conn != null)
            {
                try
                {
                    using (conn)
                    {
                        DataSet rows = sqlStatement.FillResult(conn);

                        if (rows != null)
                        {
                            // Only the first result table is counted, and every row is fetched
                            // just to be counted.
                            recordCount = rows.Tables[0].Rows.Count;
                        }
                    }
                }
                finally
                {
                    dbServer.Commit("CountReport");
                }
            }

            return recordCount;
        }

        /// <summary>
        /// Processes High-Level snapshot record counts
        /// </summary>
        /// <param name="context">Report view context</param>
        /// <returns>Record count for snapshots</returns>
        private static int CountRecordsForSnapshot(ReportViewContext context)
        {
            var tbl = ReportSnapshotService.GetSnapshot(UserContextHolder.GetCurrent(), context.ReportId,
                context.ReportName);

            return tbl.Rows.Count;
        }

        public static bool FilterProperties(IContextProvider provider, string[] path)
        {
            if (path.Length != 0)
            {
                // The provider is cast directly to ReflectionContextProvider, so any other
                // provider type throws InvalidCastException.
                object target = ((ReflectionContextProvider)provider).Target;

                string targetName = target != null ? target.ToString() : null;

                if (target != null)
                {
                    PropertyInfo namePropertyInfo = target.GetType().GetProperty("Name");

                    if (namePropertyInfo != null)
                    {
                        // A Name property, when the target has one, overrides the ToString
                        // fallback. It must be of type string or the cast throws.
                        targetName = (string)namePropertyInfo.GetValue(target, null);
                    }
                }

                if (targetName != null)
                {
                    var noEditKeys = ReportViewService.filtersAccessorsCache[targetName];

                    if (noEditKeys != null)
                    {
                        var comparable = new AccessorKey(path);

                        // A path is editable only when it matches none of the NoRuntimeEditable
                        // keys cached for this filter name. An empty path, or no cache entry,
                        // counts as editable.
                        return noEditKeys.All(key => !key.Equals(comparable));
                    }
                }
            }

            return true;
        }

        public static string GetRuntimeEditableName(IContextProvider provider, string[] path)
        {
            if ((path != null) && (path.Length > 0))
            {
                // A filtered provider is unwrapped once so that the reflection target underneath
                // can be reached.
                if (provider is FilteredContextProvider)
                {
                    provider = ((FilteredContextProvider)provider).WrappedContext;
                }

                if (!(provider is ReflectionContextProvider))
                {
                    // An empty string means the target is not a reflection-backed report filter,
                    // while null means no override label was found. Callers can tell the two cases
                    // apart.
                    return string.Empty;
                }

                IReportFilter source = ((ReflectionContextProvider)provider).Target as IReportFilter;

                if (source == null)
                {
                    return string.Empty;
                }

                string key = source.Name ?? source.ToString();
                var overridden = ReportViewService.overrideDisplayLabelAccessorsCache[key];

                if (overridden != null)
                {
                    AccessorKey otherKey = new AccessorKey(path);
                    if (overridden.Keys.Contains(otherKey))
                    {
                        return overridden[otherKey];
                    }
                }
            }

            return null;
        }

        internal static List<AccessorKey> GetFilterAccessorKeys(IReportFilter filter)
        {
            List<AccessorKey> keys = new List<AccessorKey>();
            PropertyInfo[] properties = filter.GetType().GetProperties();

            foreach (var property in properties)
            {
                // Keys are collected for public properties marked NoRuntimeEditable, including
                // inherited attributes. These are the paths that FilterProperties later hides.
                DataMemberAccessor accessor = new DataMemberAccessor(property, true);

                object[] attr = accessor.GetCustomAttributes(typeof(NoRuntimeEditableAttribute), true);
                if (attr != null && attr.Length > 0)
                {
                    AccessorKey key = ReflectionGeneratorFactory.GetAccessorKey(accessor);
                    keys.Add(key);
                }
            }

            return keys;
        }

        internal static Dictionary<AccessorKey, string> GetOverrideDisplayLabelAccessorKeys(IReportFilter filter)
        {
            Dictionary<AccessorKey, string> keys = new Dictionary<AccessorKey, string>();
            PropertyInfo[] properties = filter.GetType().GetProperties();

            foreach (var prop in properties)
            {
                // Only classified properties that remain runtime editable get a label override.
                // When two properties map to the same key, the later one wins.
                if (Design.Properties.PropertyClassificationAttribute.Of(prop) != null
                    && NoRuntimeEditableAttribute.Of(prop) == null)
                {
                    var accessor = new DataMemberAccessor(prop, true);
                    AccessorKey key = ReflectionGeneratorFactory.GetAccessorKey(accessor);
                    string runtimeEditableName = RuntimeEditableNameAttribute.GetLabel(filter, prop);

                    keys[key] = runtimeEditableName;
                }
            }

            return keys;
        }

        internal static ReportInfo[] GetMyFavouriteReports(AbstractUserContext user, BaseElementRegistrationFilter filter = null)
        {
            using (UserContextHolder.Register(user))
            {
                var favReports = FavoritesManager.GetFavoritesForCurrentUser(FavoriteReferenceType.Report);

                if (favReports == null)
                {
                    return new ReportInfo[0];
                }

                var list = new List<ElementRegistration>();

                var orm = new ORM<ElementRegistration>();

                foreach (var favoriteReport in favReports)
                {
                    // Favorites whose registration no longer exists are skipped silently.
                    ElementRegistration entity = orm.Fetch(favoriteReport.ReferenceId);
                    if (entity != null)
                    {
                        list.Add(entity);
                    }
                }
                if (filter != null)
                {
                    list = filter.Search(list).ToList();
                }

                return list.Select(e => new ReportInfo(e)).ToArray();
            }
        }

        /// <summary>
        /// Search the configuration service and return a list of report elements for the tree
        /// </summary>
        /// <param name="user">User context</param>
        /// <param name="folderID">Folder Id</param>
        /// <param name="includeSubfolders">Include Subfolders</param>
        /// <returns>List of configurations</returns>
        internal static IEnumerable<ReportElementInfo> GetAvailableElements(AbstractUserContext user, string folderID, bool includeSubfolders = false)
        {
            // The cache key joins the folder id with the subfolder flag, for example "abc.True". A
            // shallow listing and a recursive listing of the same folder therefore have separate
            // cache entries. The entry is shared across users.
            var cacheKey = $"{folderID}.{includeSubfolders}";

            ElementRegistration[] configs = elementsCache[cacheKey];

            if (configs == null)
            {
                var ret = includeSubfolders ?
                    DaltaBex.ConfigSerivce.FindConfigurationsInFolderAndSubFolders(user, folderID, ElementType.ReportElement) :
                    DaltaBex.ConfigSerivce.FindConfigurationsInFolder(user, folderID, ElementType.ReportElement);

                // The fresh result is stored and returned in one step.
                return ReportElementInfo.GetElementInfos(elementsCache[cacheKey] = ret);
            }
            return ReportElementInfo.GetElementInfos(configs);
        }

        internal static void BuildReportForTree(AbstractUserContext userContext, ReportForTree parent, Folder folder, bool includeSnapshots, DateTime? from, DateTime? to, BaseElementRegistrationFilter filter, bool recursive = true)
        {
            List<ReportForTree> items = new List<ReportForTree>();

            var allSubs = DaltaBex.ConfigSerivce.FindSubFoldersWithConfigurations(userContext, folder.FolderID, ElementType.Report).OrderBy(f => f.EntityName);

            foreach (var sub in allSubs)
            {
                ReportForTree newItem = new ReportForTree()
                {
                    Id = sub.FolderID,
                    Name = sub.EntityName
                };

                if (recursive)
                {
                    // Recursion always passes recursive as true further down. A subfolder appears
                    // in the tree only when its subtree contains at least one report, view or
                    // snapshot.
                    BuildReportForTree(userContext, newItem, sub, includeSnapshots, from, to, filter);

                    if (newItem.Children.Length > 0)
                    {
                        items.Add(newItem);
                    }
                }
                else
                {
                    items.Add(newItem);
                }
            }

            List<ReportForTree> childItems = BuildItems(userContext, folder.FolderID, includeSnapshots, from, to, filter);

            items.AddRange(childItems);

            parent.Children = items.ToArray();
        }

        internal static List<ReportForTree> BuildItems(AbstractUserContext userContext, string folderId, bool includeSnapshots, DateTime? from, DateTime? to, BaseElementRegistrationFilter filter)
        {
            List<ReportForTree> items = new List<ReportForTree>();

            // Union removes duplicates by equality when a registration is also returned as a user
            // report. The ordering by name happens before the optional filter is applied.
            IEnumerable<ElementRegistration> allReports = DaltaBex.ConfigSerivce.FindConfigurationsInFolder(userContext, folderId, ElementType.Report).
                Union(ConfigurationStorageService.Instance.GetUserReportsForFolder(userContext, folderId))
                .OrderBy(entity => entity.EntityName);

            if (filter != null)
            {
                allReports = filter.Search(allReports);
            }

            foreach (var report in allReports)
            {
                ReportLocationExtensionData location = report.GetExtensionData<ReportLocationExtensionData>();
                if (location != null)
                {
                    // A user view is listed only in the folder its source report lives in. Views
                    // pointing to other folders are left out here.
                    if (folderId == location.SourceFolderId)
                    {
                        items.Add(new ReportForTree()
                        {
                            Id = report.ComponentRegistrationId,
                            Name = report.EntityName,
                            IsReport = true,
                            IsUserView = true,
                            ViewSourceId = location?.SourceReportId,
                            Children = includeSnapshots ? BuildSnapshots(userContext, report.ComponentRegistrationId, from, to).ToArray() : new ReportForTree[0]
                        });
                    }
                }
                else
                {
                    items.Add(new ReportForTree()
                    {
                        Id = report.ComponentRegistrationId,
                        Name = report.EntityName,
                        IsReport = true,
                        Children = includeSnapshots ? BuildSnapshots(userContext, report.ComponentRegistrationId, from, to).ToArray() : new ReportForTree[0]
                    });
                }
            }

            return items;
        }

        internal static List<ReportForTree> BuildSnapshots(AbstractUserContext userContext, string elementRegistrationId, DateTime? from, DateTime? to)
        {
            List<ReportForTree> items = new List<ReportForTree>();
            var snapshots = ReportViewService.Instance.GetReportSnapshotNames(userContext, elementRegistrationId, from, to);
            foreach (var snapshot in snapshots)
            {
                // A snapshot name serves as both its id and its label, so two snapshots with the
                // same name cannot be told apart in the tree.
                items.Add(new ReportForTree
                {
                    Id = snapshot,
                    Name = snapshot,
                    IsSnapshot = true
                });
            }
            return items;
        }
    }
}
