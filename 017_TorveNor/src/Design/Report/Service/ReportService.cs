/*
 * Serves the report designer: it removes a filter together with the filters and columns that
 * depend on it, renames filters, and lists the data sources, filters, calculated column types,
 * fields, folders and columns a report can use. Most public methods first resolve a
 * ReportDefinition from the report context id through ReportHelper.GetReport, and return an empty
 * result or do nothing when that lookup fails. Changes are pushed to the client through
 * SendReportEvent and UpdateReportViews. Sub folder lookups share the static foldersCache, keyed
 * by folder id, across all calls and instances.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.ServiceModel;
using System.Xml.Serialization;
using TorveNor;
using TorveNor.Data.ORMapper;
using TorveNor.Design.ConfigurationStorage;
using TorveNor.Design.Flow.Mapping;
using TorveNor.Design.Flow.RuleExternalData;
using TorveNor.Design.Report;
using TorveNor.Design.Report.InlineFields;
using TorveNor.Design.Report.Service.Attributes;
using TorveNor.Design.Report.Service.Comunication;
using TorveNor.Design.Properties;
using TorveNor.Design.Report.Service.FilterFactory;
using TorveNor.Design.Report.Service.Utils;
using TorveNor.Design.ToolboxFilter;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Services.ClientEvents;
using TorveNor.ServiceLayer.Services.ConfigurationStorage;
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.ServiceLayer.Services.Replay;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Utilities;
using Folder = TorveNor.ServiceLayer.Services.Folder;

namespace TorveNor.Design.Report.Service
{
    public partial class ReportService : AuthenticatedService, IReportService
    {
        /// <summary>
        /// Sub folders holding reports, per folder id, kept while anything else still holds them.
        /// </summary>
        private static TorveNor.Utilities.Data.WeakCache<string, Folder.Folder[]> foldersCache = new TorveNor.Utilities.Data.WeakCache<string, Folder.Folder[]>();

        /// <summary>
        /// Removes given filter and filters, which depend on it
        /// </summary>
        /// <param name="userContext"></param>
        /// <param name="reportContextId"></param>
        /// <param name="filterContextID"></param>
        [UserCheck]
        public void RemoveFilterFromReport(AbstractUserContext userContext, string reportContextId, string filterContextID)
        {
            // Removal runs in four stages, and their order matters: the chosen filter plus the SQL
            // filters that stop applying without it, then custom filters that stop applying, then
            // columns whose fields are gone, then cache resets and one client event.
            ReportDefinition report = ReportHelper.GetReport(reportContextId);
            if (report == null)
                return;

            List<IReportFilter> filtersToDelete = new List<IReportFilter>();
            // find filter and filters with SQL, which depend on it
            IReportFilter filterToDelete = null;
            // The client passes a filter context id, not a filter id, so it is mapped first; an
            // unknown context leaves filterToDelete null and nothing is removed in the first
            // stage.
            string filterID = ReportHelper.GetFilterIdByContextId(filterContextID);
            if (filterID != null)
                filterToDelete = report.ReportFilters.GetFilterByID(filterID);

            if (filterToDelete != null)
            {
                filtersToDelete.Add(filterToDelete);
            }
            // Returns null when the target is not an IReportDataSource, including when it is null,
            // so only data sources pull dependent SQL filters with them.
            IReportFilter[] sqlFilters = CorrespondFilters(report, filterToDelete);

            if (ArrayUtilities.IsNotEmpty(sqlFilters))
            {
                filtersToDelete.AddRange(sqlFilters);
            }

            List<string> removedFilters = new List<string>();
            foreach (IReportFilter filter in filtersToDelete)
            {
                // The edit context is looked up before RemoveFilter, while the filter still has an
                // id in report.ReportFilters; filters without an edit context are removed but not
                // reported to the client.
                string editContext = ReportHelper.GetEditContextForFilter(reportContextId, report.ReportFilters.GetFilterID(filter));
                if (editContext != null)
                {
                    removedFilters.Add(editContext);
                }
                report.RemoveFilter(filter);                
            }

            // some custom filters can depend on other non-custom one's
            IReportFilter[] filtersWithCustomFilterView = CustomFiltersToRemove(report, filterToDelete);

            // This check runs after the first stage has already removed filters, so Applies sees
            // the reduced report; it returns null for the same non-data-source cases as
            // CorrespondFilters.
            if (filtersWithCustomFilterView != null)
            {
                foreach (IReportFilter filter in filtersWithCustomFilterView)
                {
                    string editContext = ReportHelper.GetEditContextForFilter(reportContextId, report.ReportFilters.GetFilterID(filter));
                    if (editContext != null)
                    {
                        removedFilters.Add(editContext);
                    }
                    
                    report.RemoveFilter(filter);
                }
            }

            // remove columns with data sources, which became unavailable
            ReportFieldData[] fields = report.GetAvailableFields(false);
            // Columns are checked against the fields that the reduced report can still supply,
            // taken before any column is removed.
            List<ReportColumn> columnsToDelete = new List<ReportColumn>();
            foreach (ReportColumn column in report.Columns)
            {
                // A plain column survives only if its FieldData is still among the available
                // fields.
                if (column.InlineField == null)
                {
                    if (!fields.Contains(column.FieldData))
                    {
                        columnsToDelete.Add(column);
                    }
                }
                else if(column.InlineField.IsDependOnFields)
                {
                    // An inline field built on named fields is dropped if any used name has no
                    // available field. For example, with used fields A and B and only A available,
                    // B maps to null and the column goes. A merge-text field with no used fields
                    // yields an empty sequence, so Any is false and it is kept.
                    if (column.InlineField.IsMergeText() || ArrayUtilities.IsNotEmpty(column.InlineField.GetUsedFields()))
                    {
                        if (column.InlineField.GetUsedFields().Select(usedField => fields.FirstOrDefault(item => item.Name == usedField )).Any(existingField => existingField == null))
                        {
                            columnsToDelete.Add(column);
                        }
                    }
                    else if(fields.FirstOrDefault(item => item.DataType == column.InlineField.DataType && item.Name == column.InlineField.Name) == null)
                    {
                        // Reached for inline fields that depend on fields but name none; the field
                        // itself must match an available field on both Name and DataType. Inline
                        // fields with IsDependOnFields false are never removed here.
                        columnsToDelete.Add(column);
                    }

                }
            }

            // Columns are collected first and removed in a second pass, so report.Columns is not
            // changed while it is being enumerated.
            foreach (ReportColumn toDelete in columnsToDelete)
            {
                report.RemoveColumn(toDelete);
            }

            // reset report tree and cache
            report.ClearTree();
            // The report tree, the filter state for this context and the cached report output are
            // all reset, so no view is built from the removed filters.
            ClearFilters(reportContextId);
            ReportMatrixHelper.InvalidateCachedReportOutput(report);
           
            // update client 
            // it should be done after all internal changes
            TorveNor.Design.Report.Service.Comunication.ReportColumnInfo[] columns = GetColumns(report, reportContextId);
            TorveNor.Design.Report.Service.Comunication.ReportElementInfo[] filters = GetReportFilters(report, reportContextId);
            string sqlText = GetReportSQLText(report, reportContextId); 

            // With no filters left, every summary and matrix view is switched off on the client,
            // because there is nothing left to show.
            if (filters == null || filters.Length == 0)
            {
                UpdateReportViews(userContext, reportContextId, new ReportClientData() 
                {
                    ShowMatrixView = false,
                    ShowBlurbSummaryView = false,
                    ShowCalendarSummaryView = false,
                    ShowCellSummaryView = false,
                    ShowRowSummaryView = false,
                    ShowTextSummaryView = false,
                    ShowTileView = false
                });
            }

            // One event carries both the removed filters' edit contexts and the refreshed columns,
            // filters and SQL text, so the client can redraw in a single step.
            SendReportEvent(reportContextId, new ReportFiltersDeleted()
            {
                ReportContextId = reportContextId,
                ReportFilters = removedFilters.ToArray(),
                Columns = columns,
                Filters = filters,
                SqlText = sqlText
            });

            return;
        }


        /// <summary>
        /// Finds the other SQL filters that no longer fit once the given data source is gone. Each
        /// filter is tested against a statement built only from the filters before it, skipping the
        /// target. The result therefore depends on the order of report.ReportFilters.
        /// </summary>
        private IReportFilter[] CorrespondFilters(ReportDefinition report, IReportFilter filter)
        {
            if (!(filter is IReportDataSource))
            {
                return null;
            }

            // The statement starts empty rather than from the report's own SQL, so the removed
            // filter's clauses and earlier parameter values play no part.
            CompositeSelectStatement selectStatement = new CompositeSelectStatement();
            List<IReportFilter> unsupportedFilters = new List<IReportFilter>();
            // "Clean" SQL statement builds, because InjectSQL filter may use previous parametr values
            for (int i = 0; i < report.ReportFilters.Count; i++)
            {
                if (report.ReportFilters[i] != filter)
                {
                    // Filters that are not ISqlReportFilter are skipped here; custom ones are
                    // handled by CustomFiltersToRemove.
                    ISqlReportFilter currentFilter = report.ReportFilters[i] as ISqlReportFilter;
                    if (currentFilter != null)
                    {
                        if(currentFilter.FilterApplies(selectStatement))
                        {
                            // A filter that applies but sits in a where group is neither applied
                            // nor removed, so later filters are tested without its clauses.
                            if(!GroupingReportFilter.InWhereGroup(report, currentFilter))
                            currentFilter.Apply(selectStatement);
                    }
                        else
                        {
                            // Filters that do not apply to the statement built so far are returned
                            // as dependents to delete.
                            unsupportedFilters.Add(report.ReportFilters[i]);
                        }
                    }
                }
            }
            // Returns an empty array, not null, when the target is a data source and nothing
            // depends on it.
            return unsupportedFilters.ToArray();
        }

        /// <summary>
        /// Returns the ICustomFilter entries, other than the given one, whose Applies rejects the
        /// report in its current state; null unless the given filter is an IReportDataSource.
        /// </summary>
        private IReportFilter[] CustomFiltersToRemove(ReportDefinition report, IReportFilter filter)
        {
            if (!(filter is IReportDataSource))
            {
                return null;
            }

            List<IReportFilter> unsupportedFilters = new List<IReportFilter>();
            for (int i = 0; i < report.ReportFilters.Count; i++)
            {
                if (report.ReportFilters[i] != filter)
                {
                    ICustomFilter currentFilter = report.ReportFilters[i] as ICustomFilter;
                    if (currentFilter != null && !currentFilter.Applies(report))
                    {
                        unsupportedFilters.Add(report.ReportFilters[i]);
                    }
                }
            }
            return unsupportedFilters.ToArray();
        }

        [UserCheck]
        public void UpdateFilterName(AbstractUserContext userContext, string reportContextId, string filterContextId, string newTitle)
        {
            ReportDefinition report = ReportHelper.GetReport(reportContextId);
            if (report == null)
                return;
            // Like the other methods, an unknown report context id does nothing here. The tree is
            // cleared even when no filter matches.
            report.ClearTree();           
            IReportFilter filter = null;
            string filterId = ReportHelper.GetFilterIdByContextId(filterContextId);
            if (filterId != null)
                filter = report.ReportFilters.GetFilterByID(filterId);
            if (filter != null)
            {
                // The name changes, and the client is told, only when the context id resolves to a
                // filter in this report.
                filter.Name = newTitle;
                SendReportEvent(reportContextId, new FilterNameChanged() { ReportContextId = reportContextId, FilterContextId = filterContextId, Name = newTitle });      
            }           
        }
        
        [UserCheck]
        public ReportElementInfo[] GetAvailableElementsForReport(AbstractUserContext userContext, string reportContextId, string folderID)
        {
            return InternallyGetAvailableElementsForReport(userContext, reportContextId, folderID);
        }

        /// <summary>
        /// Builds the toolbox list of data sources and filters the report could still take.
        /// includeSubfolders is false on the public path, because GetAvailableElementsForReport
        /// never passes it.
        /// </summary>
        private static ReportElementInfo[] InternallyGetAvailableElementsForReport(AbstractUserContext userContext, string reportContextId, string folderID, bool includeSubfolders = false)
        {
            ReportDefinition report = ReportHelper.GetReport(reportContextId);
            if (report == null) return new ReportElementInfo[] { };
            IEnumerable<ReportElementInfo> availableElements = ReportHelper.GetAvailableElements(userContext, folderID, includeSubfolders);
            
            
            // Check sql compability
            CompositeSelectStatement selectStatement = new CompositeSelectStatement();
            // The compatibility statement is built only for a report with SQL sources or filters;
            // a report that uses a custom data source, or is empty, is tested against an empty
            // statement.
            bool hasReportfilters = report.HasDataSourcesOrFilters();
            bool usesCustomDataSource = report.UsesCustomDataSource();
            if (!usesCustomDataSource && hasReportfilters)
            {
                selectStatement = report.GetSqlStatement();
            }
            
            List<ReportElementInfo> filteredRules = new List<ReportElementInfo>();

            // return data sources based on report data sources and filters
            filteredRules.AddRange(GetElementInfosByPath(reportContextId, folderID, report.Filters, selectStatement));

            // Elements in a folder are kept only when the lowest bit of the account's effective
            // permission on that folder is set; elements with no folder always pass. The Where is
            // deferred, so this check runs again in each loop below.
            availableElements = availableElements.Where(e =>
                            e.Folder == null ||
            (1 & (int)FolderService.GetAccountEffectivePermissionInternal(userContext, e.Folder.FolderID, userContext.GetAccount().AccountID)) == 1);
            
            foreach (ReportElementInfo element in availableElements)
            {
                if (element.Instance == null)
                    continue;
                // The instance is bound to the report before any Applies or FilterApplies call, so
                // those checks can read it.
                element.Instance.Report = report;
                // An element type already present in the report is offered again only if it is an
                // IDuplicatableFilter.
                if(report.ReportFilters.Count(f=> f.GetType() == element.DataType) == 0 || element.Instance is IDuplicatableFilter)
                {
                    // A custom data source is offered only when the report already uses custom
                    // sources or has none, and its own Applies accepts the report.
                    if((usesCustomDataSource || !hasReportfilters) && element.Instance is ICustomReportDataSource && (element.Instance as ICustomFilter).Applies(report))
                    {
                        filteredRules.Add(element);
                        continue;
                    }
                    // An SQL filter is offered only for reports that use no custom source, and
                    // only if it fits the statement built above.
                    if(!usesCustomDataSource && element.Instance is ISqlReportFilter && (element.Instance as ISqlReportFilter).FilterApplies(selectStatement))
                    {
                        filteredRules.Add(element);
                    }
                }
            }

            // Any custom filter that applies is added in this pass even if its type is already in
            // the report, unless an element with the same ElementRegistrationID was added earlier.
            foreach (ReportElementInfo element in availableElements)
            {
                if (!filteredRules.Any(e => e.ElementRegistrationID == element.ElementRegistrationID) && 
                    element.Instance is ICustomFilter && (element.Instance as ICustomFilter).Applies(report))
                {
                    filteredRules.Add(element);                    
                }
            }
            // Final toolbox rules filter by element name and, when present, the folder's entity
            // name.
            return filteredRules.Where(item => ToolboxFilterRuleBehavior.IsAllowed(report, ToolboxFilterType.Report, (item.Folder != null ? new string[] { item.Folder.EntityName } : new string[] { }), item.Name, false)).ToArray();
        }

        [UserCheck]
        public ReportElementInfo[] GetCalculatedColumnTypes(AbstractUserContext userContext, string reportContextId)
        {
            List<ReportElementInfo> elementList = new List<ReportElementInfo>();
            // Each public InlineField type is instantiated so its Applies can be asked about this
            // report; types that do not cast to InlineField are skipped.
            Type[] fieldTypes = TypeUtilities.FindAllPublicTypes(typeof(InlineField));
            ReportDefinition report = ReportHelper.GetReport(reportContextId);
            if (report != null)
            {
                foreach (Type fieldType in fieldTypes)
                {
                    InlineField field = Activator.CreateInstance(fieldType) as InlineField;
                    if (field != null && field.Applies(report))
                    {
                        //Based on the old code of CheckProvidersForType
                        bool isUsed = report.Columns.Where(item => item.InlineField != null).FirstOrDefault(item=>item.InlineField.GetType() == field.GetType()) != null;
                        
                        // IsUsed is true when any column's inline field has exactly this runtime
                        // type; subclasses do not count.
                        ReportElementInfo calculatedColumnType = new ReportElementInfo(fieldType) { ElementType = ReportElementType.CalculatedColumn, IsUsed = isUsed };

                        elementList.Add(calculatedColumnType);
                    }
                }
            }

            return elementList.ToArray();
        }

        [UserCheck]
        public ReportElementInfo[] SearchCalculatedColumns(AbstractUserContext userContext, string repoortContextId, string searchCriteria)
        {
            List<ReportElementInfo> elementList = new List<ReportElementInfo>();
            Type[] fieldTypes = TypeUtilities.FindAllPublicTypes(typeof(InlineField));
            ReportDefinition report = ReportHelper.GetReport(repoortContextId);
            // An empty search returns no types. Otherwise the match is a case-insensitive
            // substring of the type name, so "sum" matches a type named SumField.
            if (report != null && !string.IsNullOrEmpty(searchCriteria))
            {
                searchCriteria = searchCriteria.ToLower();
                foreach (Type fieldType in fieldTypes)
                {
                    InlineField field = Activator.CreateInstance(fieldType) as InlineField;
                    if (field != null && field.Applies(report)
                        && fieldType.Name != null && fieldType.Name.ToLower().Contains(searchCriteria))
                    {
                        //Based on the old code of CheckProvidersForType
                        bool isUsed = report.Columns.Where(item => item.InlineField != null).FirstOrDefault(item => item.InlineField.GetType() == field.GetType()) != null; 
                        ReportElementInfo calculatedColumnType = new ReportElementInfo(fieldType) { ElementType = ReportElementType.CalculatedColumn, IsUsed = isUsed };

                        elementList.Add(calculatedColumnType);
                    }
                }
            }
            return elementList.ToArray();
        }


        [UserCheck]
        public ReportFieldInfo[] GetDataSourceFields(AbstractUserContext userContext, string reportContextId, string elementRegistrationId)
        {
            List<ReportFieldInfo> fields = new List<ReportFieldInfo>();
            ReportDefinition report = ReportHelper.GetReport(reportContextId);
            if (report != null && !string.IsNullOrEmpty(elementRegistrationId))
            {
                IReportFilter filter = null;
                // The id is tried as an element registration first; if the lookup or the
                // ReportElementInfo constructor fails, it falls back to a filter id in the report,
                // then a registration id in the report, then GetFilterByID.
                ElementRegistration registration = DaltaBex.ConfigSerivce.GetByID(userContext, elementRegistrationId);
                if (registration != null)
                {
                    ReportElementInfo elementInfo = null;
                    try
                    {
                        elementInfo = new ReportElementInfo(registration);
                    }
                    catch (ArgumentNullException)
                    {
                    }
                    if (elementInfo != null)
                        filter = elementInfo.Instance;
                }

                if (filter == null)
                    filter = report.ReportFilters.GetFilterByID(elementRegistrationId);

                if (filter == null)
                {
                    filter = report.ReportFilters.GetFilterByRegistrationId(elementRegistrationId);
                }

                if (filter == null)
                {
                    filter = GetFilterByID(reportContextId, elementRegistrationId);
                }

                if (filter != null)
                {
                    // Only fields from this one filter are listed, with ignored field types
                    // removed; IsUsed marks a field already bound to a column through FieldData
                    // equality.
                    IEnumerable<ReportFieldDataInfo> dataSourceFields = ReportHelper.GetAvailableFields(new IReportFilter[] { filter }, true);
                    foreach (ReportFieldData rfd in report.RemoveIgnoredFieldTypes(dataSourceFields))
                    {
                        ReportFieldDataInfo f = (ReportFieldDataInfo)rfd;
                        bool isUsed = report.Columns.FirstOrDefault(item => item.FieldData.Equals(f)) != null;
                        fields.Add(new ReportFieldInfo(f) { IsUsed = isUsed });
                    }
                }
            }

            return fields.ToArray();
        }
        
        [UserCheck]
        public ReportElementInfo[] GetDataSources(AbstractUserContext userContext, string reportContextId)
        {
            // An unknown report gives an empty array instead of null.
            ReportDefinition report = ReportHelper.GetReport(reportContextId);
            if (report == null) return new ReportElementInfo[] { };
            return GetReportFilters(report, reportContextId);
        }

        [UserCheck]
        public Folder.Folder[] FindSubFoldersWithConfigurations(AbstractUserContext userContext, string reportContextId, string folderID)
        {
            // Folders holding data sources and folders holding report filters are merged; a null
            // result from either call is treated as empty.
            return (FindSubFoldersWithConfigurations(userContext, reportContextId, folderID, ReportElementType.DataSource) ?? new Folder.Folder[] { })
                .Union(FindSubFoldersWithConfigurations(userContext, reportContextId, folderID, ReportElementType.ReportFilter) ?? new Folder.Folder[] { }).ToArray();
        }


        /// <summary>
        /// Returns stored sub folders of folderID plus dynamic child folders for this report,
        /// filtered by toolbox rules. Stored folders come from foldersCache, or from the
        /// configuration service on a miss. Stored folders are only read for the system folder or
        /// an existing folder entity.
        /// </summary>
        public Folder.Folder[] FindSubFoldersWithConfigurations(AbstractUserContext userContext, string reportContextId, string folderID, ReportElementType folderType)
        {
            List<Folder.Folder> foldersAndShatr = new List<Folder.Folder>();
           
            
            if (folderID == DaltaBex.SystemFolderID || BaseORMEntity.Exists<TorveNor.ServiceLayer.Services.Folder.Folder>(folderID))
            {
                Folder.Folder[] folders = foldersCache[folderID];
                if (folders == null)
                {
                    folders = DaltaBex.ConfigSerivce.
                        FindSubFoldersWithConfigurations(userContext, folderID, new ElementType[] { ElementType.ReportElement });
                }
                // The result, or an empty array, is written back to the cache on every call,
                // including cache hits.
                foldersAndShatr.AddRange(foldersCache[folderID] = folders ?? new Folder.Folder[] { });
            }


            // For the root, filters from the registered factories are built against the report's
            // SQL; BuildStorage and BuildDynamicFolders run before the GetChildFolders call below.
            if (folderID == DaltaBex.SystemFolderID)//special case of root
            {
                ReportDefinition report = ReportHelper.GetReport(reportContextId);
                if (report != null)
                {
                    CompositeSelectStatement selectStatement = report.GetSqlStatement();
                    IReportFilter[] filters = ReportFilterFactory.GetFiltersFromRegisteredFactories(report, selectStatement, report.Filters);
                    BuildStorage(reportContextId, filters);
                    BuildDynamicFolders(reportContextId, report, selectStatement, filters);
                }
            }
            else if (BaseORMEntity.Exists<TorveNor.ServiceLayer.Services.Folder.Folder>(folderID))
            {
                    // A folder directly under the system folder is addressed by a path: the system
                    // folder id, a backslash, then the folder's entity name. For example, entity
                    // name Sales gives the system folder id followed by \Sales.
                    TorveNor.ServiceLayer.Services.Folder.Folder folder = TorveNor.Data.ORMapper.BaseORMEntity.Fetch<Folder.Folder>(folderID);
                if (folder != null && folder.EntityFolderID == DaltaBex.SystemFolderID)
                    folderID = DaltaBex.SystemFolderID + @"\" + folder.EntityName;
            }

            // Child folders are read with the rewritten id when the rewrite above applied.
            FolderInfo[] folderInfos = GetChildFolders(reportContextId, folderID, folderType).ToArray();

            foreach (FolderInfo info in folderInfos)
            {
                // Entries whose Folder constructor throws FrameworkException or
                // BusinessRuleException are skipped, and the rest of the list still returns.
                try
                {
                    Folder.Folder folder = new Folder.Folder(info.FolderID, info.FolderName, info.ParentFolderID);
                    foldersAndShatr.Add(folder);
                }
                catch (FrameworkException)
                { 
                }
                catch (BusinessRuleException) 
                { 
                }
            }
            
            // Folders are checked by entity name only, with no report and no parent folder names
            // passed.
            return foldersAndShatr.Where(item => ToolboxFilterRuleBehavior.IsAllowed(null, ToolboxFilterType.Report, new string[]{}, item.EntityName, true)).ToArray();
        }
        
        [UserCheck]
        public ReportColumnInfo[] GetColumns(AbstractUserContext userContext, string reportContextId)
        {
            ReportDefinition report = ReportHelper.GetReport(reportContextId);
            // The report may be null here; a null result from GetColumns becomes an empty array.
            return GetColumns(report, reportContextId) ?? new ReportColumnInfo[] { };
        }

        [UserCheck]
        public string[] GetMissingFields(AbstractUserContext userContext, string reportContextId)
        {
            ReportDefinition report = ReportHelper.GetReport(reportContextId);
            string[] result = new string[] { };

            if (report != null)
            {
                // Lists the names of the report's required fields that GetColumnsMissingInReport
                // finds missing from the report; an unknown report gives an empty array.
                DataDescription[] missingColumns = TruthTableExternalDataEngine.GetColumnsMissingInReport(report.RequiredFields, report);
                result = missingColumns.Select(missingColumn => missingColumn.Name).ToArray();
            }

            return result;
        }

        [UserCheck]
        public ReportColumnInfo GetColumnByContextId(AbstractUserContext userContext, string reportContextId, string columnContextId)
        {
            ReportColumnInfo result = null;
            ReportDefinition report = ReportHelper.GetReport(reportContextId);
            if (report != null)
            {
                // The column context id is mapped to a field id first; null is returned when
                // either the report or the column is not found.
                ReportColumn column = report.GetColumnById(ReportHelper.GetFieldIdByContextId(columnContextId));
                if (column != null)
                {
                    result = new ReportColumnInfo(column);
                }
            }
            return result;
        }
    }
}
