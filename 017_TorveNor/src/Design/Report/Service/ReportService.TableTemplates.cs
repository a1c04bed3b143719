/*
 * Exposes the report designer's table-template editing operations, along with the per-report
 * registries of filters and dynamic folders. The template operations look up a ReportDefinition by
 * its context id through ReportHelper, pick its cell, summary or intersection TableTemplate, and
 * hand the edit to that template; they do nothing when the report is not found. Filters are kept
 * in static maps keyed by report context id: one keyed by a generated id, one keyed by a
 * backslash-joined category path, and a list of dynamic folders. The registry helpers take the
 * lock from GetLockObject for that id before touching these maps. Report, filter, column and chart
 * changes reach clients as platform events through SendReportEvent.
 */
using System;
using System.Collections.Generic;
using TorveNor;
using System.Data;
using System.Linq;
using TorveNor.Data.ORMapper;
using TorveNor.Design.Report.InlineFields;
using TorveNor.Design.Report.Service.FilterFactory;
using TorveNor.Design.Report.Matrix.IntersectionTemplate;
using System.ComponentModel;
using TorveNor.Design.Properties;
using TorveNor.ServiceLayer.Services.ClientEvents;
using TorveNor.Utilities.Data;
using TorveNor.ServiceLayer;
using TorveNor.Design.Report.Service.Utils;
using TorveNor.Design.Report.Service.Comunication;
using System.ServiceModel;
using TorveNor.Utilities.AOP.Impl;
using TorveNor.Design.Report.Service.Attributes;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.ServiceLayer.Services.Replay;
using TorveNor.Utilities.AOP;

namespace TorveNor.Design.Report.Service
{
    public partial class ReportService : AuthenticatedService, IReportService, IContextProviderFactory
    {
        #region Utilities For EditContexts

        /// <summary>
        /// Wraps any object in a ReflectionContextProvider so a client can edit it through a
        /// registered context id, and returns that id. A null object registers nothing and yields
        /// null.
        /// </summary>
        private string RegisterContext(object objToRegister)
        {
            string editContextId = null;

            if (objToRegister != null)
            {
                ReflectionContextProvider contextProvider = new ReflectionContextProvider(objToRegister);
                editContextId = ContextProviderRegistration.RegisterContext(contextProvider);

                // The registration lasts for one edit session only: the provider unregisters
                // itself whatever the result, so a later edit needs a fresh id.
                contextProvider.AfterEditComplete += delegate(IContextProvider sender, ContextProviderEditCompleteEventArgs args)
                {
                    ContextProviderRegistration.UnregisterProvider(sender.ContextID);
                };
            }

            return editContextId;
        }

        /// <summary>
        /// Like RegisterContext, but the client edits the model returned by GetEditModel instead of
        /// the template itself, and returns null for a null template.
        /// </summary>
        private string GetEditContextId(CellDataTemplate cellDataTemplate)
        {
            string editContextId = null;

            if (cellDataTemplate != null)
            {
                CellDataTemplateModel model = cellDataTemplate.GetEditModel();

                ReflectionContextProvider contextProvider = new ReflectionContextProvider(model);
                editContextId = ContextProviderRegistration.RegisterContext(contextProvider);

                // Only a Saved result pushes the edited model back through UpdateTemplate; any
                // other result just drops the registration.
                contextProvider.AfterEditComplete += delegate(IContextProvider sender, ContextProviderEditCompleteEventArgs args)
                {
                    if (args.Result == EditCompleteType.Saved)
                    {
                        model.UpdateTemplate();
                    }

                    ContextProviderRegistration.UnregisterProvider(sender.ContextID);
                };
            }

            return editContextId;
        }


        #endregion

        #region Insert Remove Slots

        /// <summary>
        /// Inserts a row or column slot into the report's main cell template at atIndex, with
        /// forRow choosing which one; an unknown report id is a silent no-op.
        /// </summary>
        [UserCheck]
        [DoNotTranslateDate]
        public void InsertSlot(AbstractUserContext userContext, string reportContextId, int atIndex, bool forRow)
        {
            TableTemplate tableTemplate = GetReportTableTemplate(userContext, reportContextId);
            if (tableTemplate != null)
            {
                tableTemplate.InsertSlot(atIndex, forRow);
            }
        }

        /// <summary>
        /// Same insert as InsertSlot, but on the summary or intersection template; GetTableTemplate
        /// creates a default template first if that one is still null.
        /// </summary>
        [UserCheck]
        [DoNotTranslateDate]
        public void InsertIntersectionSlot(AbstractUserContext userContext, string reportContextId, int atIndex, bool forRow, bool isSummaryTemplate)
        {
            TableTemplate tableTemplate = GetTableTemplate(userContext, reportContextId, isSummaryTemplate);
            if (tableTemplate != null)
            {
                tableTemplate.InsertSlot(atIndex, forRow);
            }
        }

        #endregion

        #region Move Cell Template

        /// <summary>
        /// Moves the cell template at (fromRow, fromColumn) to (toRow, toColumn) in the report's
        /// main cell template; nothing happens for an unknown report.
        /// </summary>
        [UserCheck]
        [DoNotTranslateDate]
        public void MoveCellTemplate(AbstractUserContext userContext, string reportContextId, int fromRow, int fromColumn, int toRow, int toColumn)
        {
            TableTemplate tableTemplate = GetReportTableTemplate(userContext, reportContextId);
            if (tableTemplate != null)
            {
                tableTemplate.MoveCellTemplate(fromRow, fromColumn, toRow, toColumn);
            }
        }

        /// <summary>
        /// Intersection counterpart of MoveCellTemplate; isSummaryTemplate picks the summary
        /// template over the intersection template.
        /// </summary>
        [UserCheck]
        [DoNotTranslateDate]
        public void MoveIntersectionTemplate(AbstractUserContext userContext, string reportContextId, int fromRow, int fromColumn, int toRow, int toColumn, bool isSummaryTemplate)
        {
            TableTemplate tableTemplate = GetTableTemplate(userContext, reportContextId, isSummaryTemplate);
            if (tableTemplate != null)
            {
                tableTemplate.MoveCellTemplate(fromRow, fromColumn, toRow, toColumn);
            }
        }

        #endregion

        #region Move Cell Data Template

        /// <summary>
        /// Reorders the data templates stacked inside one cell of the main template, moving the
        /// entry at fromIndex to toIndex.
        /// </summary>
        [UserCheck]
        [DoNotTranslateDate]
        public void ChangeCellDataTemplateIndex(AbstractUserContext userContext, string reportContextId, int row, int column, int fromIndex, int toIndex)
        {
            TableTemplate tableTemplate = GetReportTableTemplate(userContext, reportContextId);
            if (tableTemplate != null)
            {
                tableTemplate.ChangeCellDataTemplateIndex(row, column, fromIndex, toIndex);
            }
        }

        /// <summary>
        /// Reorders cell data templates within one cell of the summary or intersection template
        /// chosen by isSummaryTemplate.
        /// </summary>
        [UserCheck]
        [DoNotTranslateDate]
        public void ChangeIntersectionCellDataTemplateIndex(AbstractUserContext userContext, string reportContextId, int row, int column, int fromIndex, int toIndex, bool isSummaryTemplate)
        {
            TableTemplate tableTemplate = GetTableTemplate(userContext, reportContextId, isSummaryTemplate);
            if (tableTemplate != null)
            {
                tableTemplate.ChangeCellDataTemplateIndex(row, column, fromIndex, toIndex);
            }
        }

        /// <summary>
        /// Moves the data template at fromIndex in one cell of the main template over to another
        /// cell.
        /// </summary>
        [UserCheck]
        [DoNotTranslateDate]
        public void MoveCelDataTemplate(AbstractUserContext userContext, string reportContextId, int fromIndex, int fromRow, int fromColumn, int toRow, int toColumn)
        {
            TableTemplate tableTemplate = GetReportTableTemplate(userContext, reportContextId);
            if (tableTemplate != null)
            {
                tableTemplate.MoveCellDataTemplate(fromIndex, fromRow, fromColumn, toRow, toColumn);
            }
        }

        /// <summary>
        /// Cross-cell move of a data template on the summary or intersection template; a missing
        /// template of that kind is created as the default before the move.
        /// </summary>
        [UserCheck]
        [DoNotTranslateDate]
        public void MoveIntersectionCelDataTemplate(AbstractUserContext userContext, string reportContextId, int fromIndex, int fromRow, int fromColumn, int toRow, int toColumn, bool isSummaryTemplate)
        {
            TableTemplate tableTemplate = GetTableTemplate(userContext, reportContextId, isSummaryTemplate);
            if (tableTemplate != null)
            {
                tableTemplate.MoveCellDataTemplate(fromIndex, fromRow, fromColumn, toRow, toColumn);
            }
        }

        #endregion

        #region Delete Cell Data Templates

        /// <summary>
        /// Removes the data template at index from the cell at (row, column) of the report's main
        /// cell template.
        /// </summary>
        [UserCheck]
        [DoNotTranslateDate]
        public void DeleteCellDataTemplate(AbstractUserContext userContext, string reportContextId, int row, int column, int index)
        {
            TableTemplate tableTemplate = GetReportTableTemplate(userContext, reportContextId);
            if (tableTemplate != null)
            {
                tableTemplate.DeleteCelDataTemplate(row, column, index);
            }
        }

        /// <summary>
        /// Removes a cell data template from the summary or intersection template.
        /// </summary>
        [UserCheck]
        [DoNotTranslateDate]
        public void DeleteIntersectionCellDataTemplate(AbstractUserContext userContext, string reportContextId, int row, int column, int index, bool isSummaryTemplate)
        {
            TableTemplate tableTemplate = GetTableTemplate(userContext, reportContextId, isSummaryTemplate);
            if (tableTemplate != null)
            {
                tableTemplate.DeleteCelDataTemplate(row, column, index);
            }
        }

        #endregion

        /// <summary>
        /// Resolves the report's main cell template and returns null for an unknown context id,
        /// which lets the public callers skip the edit. The userContext argument is not used here.
        /// </summary>
        private TableTemplate GetReportTableTemplate(AbstractUserContext userContext, string reportContextId)
        {
            var report = ReportHelper.GetReport(reportContextId);
            if (report == null)
            {
                return null;
            }
            return report.CellTemplate;
        }

        /// <summary>
        /// Replaces the report's main cell template wholesale with the one sent by the client,
        /// despite the method's name; an unknown report is ignored.
        /// </summary>
        [UserCheck]
        [DoNotTranslateDate]
        public void SetReportCellSummaryTemplate(AbstractUserContext userContext, string reportContextId, TableTemplate template)
        {
            var report = ReportHelper.GetReport(reportContextId);
            if (report == null)
            {
                return;
            }
            report.CellTemplate = template;
        }

        /// <summary>
        /// Renders a preview of the main cell template. For an unknown report, or when no data
        /// table loads, it returns a ReportCells without cells.
        /// </summary>
        [UserCheck]
        [DoNotTranslateDate]
        public ReportCells ComputeCellTemplateOutput(AbstractUserContext userContext, string reportContextId, int? limitRows)
        {
            ReportCells cellsOutput = new ReportCells();
            var report = ReportHelper.GetReport(reportContextId);
            if (report != null)
            {
                // The output carries the template returned by CloneTemplate, not
                // report.CellTemplate itself, and the cells below are built against that returned
                // template.
                cellsOutput.Template = TableTemplate.CloneTemplate(report.CellTemplate);
                DataTable table = ReportHelper.LoadDesignerDataTable(report, limitRows, 0);
                if (table != null)
                {
                    // limitRows reaches the loader as given, but here null becomes 0 through
                    // GetValueOrDefault. For example, limitRows = 50 passes 50 to both calls,
                    // while null passes null to the loader and 0 to the builder.
                    cellsOutput.Cells = ReportHelper.CreateCellsOuput(report, cellsOutput.Template, table.DefaultView, 0, limitRows.GetValueOrDefault());
                }
            }
            return cellsOutput;
        }

        /// <summary>
        /// Returns the summary template when isSummaryTemplate is true and the intersection
        /// template otherwise. A missing template is set to TableTemplate.Default and stored on the
        /// report before it is returned; an unknown report gives null.
        /// </summary>
        [UserCheck]
        [DoNotTranslateDate]
        public TableTemplate GetTableTemplate(AbstractUserContext userContext, string reportContextId, bool isSummaryTemplate)
        {
            TableTemplate tableTemplate = null;
            var report = ReportHelper.GetReport(reportContextId);
            if (report != null)
            {
                if(isSummaryTemplate)
                {
                    if(report.SummaryTemplate == null)
                    {
                        report.SummaryTemplate = TableTemplate.Default;
                    }
                    tableTemplate = report.SummaryTemplate;
                }
                else
                {
                    if (report.IntersectionTemplate == null)
                    {
                        report.IntersectionTemplate = TableTemplate.Default;
                    }
                    tableTemplate = report.IntersectionTemplate;
                }
            }
            return tableTemplate;
        }

        #region Global Report Service Code

        /// <summary>
        /// Gives one lock object per report context id, created the first time it is asked for and
        /// reused afterwards. Checking and inserting under the lockObjects lock ensures two threads
        /// asking for a new id get the same object, so registry work on one report serialises
        /// without blocking other reports.
        /// </summary>
        private static object GetLockObject(string id)
        {
            lock (lockObjects)
            {
                if (lockObjects.ContainsKey(id))
                    return lockObjects[id];
                lockObjects[id] = new object();
                return lockObjects[id];
            }
        }

        /// <summary>
        /// Returns the filter-by-id map for a report, creating and storing an empty one on first
        /// use. It takes no lock itself, so the callers here invoke it while holding the report's
        /// lock.
        /// </summary>
        private static Dictionary<string, IReportFilter> GetFiltersByID(string reportContextId)
        {
            if (filtersByID.ContainsKey(reportContextId))
            {
                return filtersByID[reportContextId];
            }

            Dictionary<string, IReportFilter> dict = new Dictionary<string, IReportFilter>();
            filtersByID[reportContextId] = dict;
            return dict;
        }

        /// <summary>
        /// Lazily creates the per-report map from a category path to the filters registered under
        /// it; like GetFiltersByID, it relies on its caller's lock.
        /// </summary>
        private static Dictionary<string, List<IReportFilter>> GetFiltersByPath(string reportContextId)
        {
            if (filtersByPath.ContainsKey(reportContextId))
            {
                return filtersByPath[reportContextId];
            }

            Dictionary<string, List<IReportFilter>> dict = new Dictionary<string, List<IReportFilter>>();
            filtersByPath[reportContextId] = dict;
            return dict;
        }

        /// <summary>
        /// Lazily creates the per-report list of dynamic folders that BuildDynamicFolders fills and
        /// GetChildFolders reads.
        /// </summary>
        private static List<FolderInfo> GetDynamicFolders(string reportContextId)
        {
            if (dynamicFolders.ContainsKey(reportContextId))
            {
                return dynamicFolders[reportContextId];
            }

            List<FolderInfo> folders = new List<FolderInfo>();
            dynamicFolders[reportContextId] = folders;
            return folders;
        }

        /// <summary>
        /// Registers each given filter for the report and returns a descriptor for each, in the
        /// same order as the input.
        /// </summary>
        private static IEnumerable<ReportElementInfo> BuildStorage(string reportContextId, IReportFilter[] filters)
        {
            lock (GetLockObject(reportContextId))
            {
                List<ReportElementInfo> ret = new List<ReportElementInfo>();
                foreach (IReportFilter f in filters)
                {
                    // A filter that AreFiltersSame matches to one already registered reuses that
                    // registration's id, so repeated calls, and repeats within one call, do not
                    // register the same filter twice.
                    IReportFilter filter = GetFilter(reportContextId, f);
                    ReportElementInfo info;
                    if (filter != null)
                    {
                        info = new ReportElementInfo(filter)
                        {
                            ElementRegistrationID = GetFilterKey(reportContextId, filter)
                        };
                    }

                    else
                    {
                        info = new ReportElementInfo(f);

                        // A new filter gets a fresh GUID id and is entered both by id and under
                        // its category path, so later by-id and by-folder lookups can find it.
                        info.ElementRegistrationID = Guid.NewGuid().ToString();
                        GetFiltersByID(reportContextId).Add(info.ElementRegistrationID, f);
                        AddToRegistrationByPath(reportContextId, f);
                    }
                    ret.Add(info);
                }
                return ret.ToArray();
            }
        }

        /// <summary>
        /// Looks up a registered filter by the id handed out in BuildStorage, returning null when
        /// the report has no filter with that id.
        /// </summary>
        private static IReportFilter GetFilterByID(string reportContextId, string filterID)
        {
            lock (GetLockObject(reportContextId))
            {
                if (GetFiltersByID(reportContextId).ContainsKey(filterID))
                    return GetFiltersByID(reportContextId)[filterID];
                return null;
            }
        }

        /// <summary>
        /// Finds the first registered filter that AreFiltersSame reports as equal to the given one,
        /// or null; the match rule belongs to ReportFilterFactory, not to reference equality.
        /// </summary>
        private static IReportFilter GetFilter(string reportContextId, IReportFilter filter)
        {
            lock (GetLockObject(reportContextId))
            {
                return GetFiltersByID(reportContextId)
                    .Values
                    .Where(f => ReportFilterFactory.AreFiltersSame(f, filter))
                    .FirstOrDefault();
            }
        }

        /// <summary>
        /// Reverse lookup from a filter to its registration id, using the same AreFiltersSame
        /// comparison as GetFilter.
        /// </summary>
        private static string GetFilterKey(string reportContextId, IReportFilter filter)
        {
            lock (GetLockObject(reportContextId))
            {
                var match = GetFiltersByID(reportContextId)
                    .Where(kvp => ReportFilterFactory.AreFiltersSame(kvp.Value, filter))
                    .FirstOrDefault();
                // When nothing matches, FirstOrDefault yields a default KeyValuePair, so the
                // returned key is null.
                return match.Key;
            }
        }

        /// <summary>
        /// Drops every registration of the report through ClearFilters, then tells clients with a
        /// ReportFiltersDeleted event whose filter list is empty. The clearing comes first, so
        /// clients that react to the event see the emptied registry.
        /// </summary>
        private static void RemoveFilter(string reportContextId, IReportFilter filter)
        {
            ClearFilters(reportContextId);

            // send the message after we've cleared the stuff out.
            string reportContextId_1 = reportContextId;
            ReportFiltersDeleted newEvent = new ReportFiltersDeleted();
            newEvent.ReportContextId = reportContextId;
            newEvent.ReportFilters = new string[0];
            SendReportEvent(reportContextId_1, newEvent);
        }

        /// <summary>
        /// Removes the report's entries from the by-path, by-id and dynamic-folder maps under the
        /// report's lock. The lock object itself stays in lockObjects, and a later lookup
        /// re-creates empty maps lazily.
        /// </summary>
        private static void ClearFilters(string reportContextId)
        {
            lock (GetLockObject(reportContextId))
            {
                if (filtersByPath.ContainsKey(reportContextId))
                {
                    filtersByPath.Remove(reportContextId);
                }
                if (filtersByID.ContainsKey(reportContextId))
                {
                    filtersByID.Remove(reportContextId);
                }
                if(dynamicFolders.ContainsKey(reportContextId))
                {
                    dynamicFolders.Remove(reportContextId);
                }
            }
        }
        /// <summary>
        /// Files a filter under a folder path made by appending its categories to the system folder
        /// id with backslashes. For example, with a root id R and categories {"Sales", "Region"}
        /// the path is R\Sales\Region; a filter without categories goes under the root id itself.
        /// </summary>
        private static void AddToRegistrationByPath(string reportContextId, IReportFilter f)
        {
            lock (GetLockObject(reportContextId))
            {
                var sp = f as ISpecifiedCategoryReportFilter;
                // The separator is added only once the path is non-empty, so no segment ever
                // begins with a stray backslash.
                string category = DaltaBex.SystemFolderID;
                if (sp != null && sp.Category != null)
                {
                    foreach (string s in sp.Category)
                    {
                        if (!String.IsNullOrEmpty(category))
                            category += "\\";
                        category += s;
                    }
                }
                List<IReportFilter> list;
                // Filters under the same path share one list, created on first use, in the order
                // they were registered.
                if (GetFiltersByPath(reportContextId).ContainsKey(category))
                {
                    list = GetFiltersByPath(reportContextId)[category];
                }
                else
                {
                    GetFiltersByPath(reportContextId)[category] = list = new List<IReportFilter>();
                }

                list.Add(f);
            }
        }

        /// <summary>
        /// Returns a new array of the filters filed under path, or an empty array for an unknown
        /// path, so callers can enumerate it without holding the report lock.
        /// </summary>
        private static IReportFilter[] GetRegistrationsByPath(string reportContextId, string path)
        {
            lock (GetLockObject(reportContextId))
            {
                if (GetFiltersByPath(reportContextId).ContainsKey(path))
                {
                    return GetFiltersByPath(reportContextId)[path].ToArray();
                }
                else
                {
                    return new IReportFilter[0];
                }
            }
        }

        /// <summary>
        /// Lists the filters registered under folderID that apply to the report and query, with at
        /// most one entry per Name. SQL filters are checked against the select statement, and
        /// custom filters are checked against the report itself.
        /// </summary>
        private static IEnumerable<ReportElementInfo> GetElementInfosByPath(string reportContextId, string folderID, IReportFilter[] filters, CompositeSelectStatement jss)
        {
            lock (GetLockObject(reportContextId))
            {
                ReportDefinition report = ReportHelper.GetReport(reportContextId);
                if (report == null)
                    return new ReportElementInfo[0];
                // With a custom data source the SQL branch below is skipped entirely, so such
                // filters can only appear through the ICustomFilter branch.
                bool usesCustomDataSource = report.UsesCustomDataSource();
                List<ReportElementInfo> ret = new List<ReportElementInfo>();
                foreach (IReportFilter f in GetRegistrationsByPath(reportContextId, folderID))
                {
                    
                    //if we are using custom data source, we want to show all report filters
                    //using a custom data source is basically to have a sql report filter that is always present.
                    //therefore, we just add them.
                    bool skipCustomFilter = false;//skip the custom filters if the query is already present as an ISqlReportFilter?

                    if (f is ISqlReportFilter)
                    {
                        ISqlReportFilter filter = f as ISqlReportFilter;
                        //we don't want to skip these filters so we do this check on not custom data sources.
                        if (!usesCustomDataSource && filter.FilterApplies(jss))
                        {
                            ReportElementInfo newItem = new ReportElementInfo(filter);
                            // Entries are unique by Name: a second filter with a name already
                            // listed is dropped, and the first one met in path order wins.
                            if (ret.FirstOrDefault(item => item.Name == newItem.Name) == null)
                            {
                                skipCustomFilter = true;
                                ret.Add(new ReportElementInfo(filter)
                                {
                                    ElementRegistrationID = GetFilterKey(reportContextId, filter)
                                });
                            }
                        }
                    }

                    // A filter added above as a SQL filter is not considered again here, even if
                    // it also implements ICustomFilter. Otherwise it gets the same name check
                    // against the entries already collected.
                    if (!skipCustomFilter && f is ICustomFilter)
                    {
                        ICustomFilter customFilter = f as ICustomFilter;
                        if (customFilter.Applies(report))
                        {
                            ReportElementInfo newItem = new ReportElementInfo(customFilter)
                            {
                                ElementRegistrationID = GetFilterKey(reportContextId, customFilter)
                            };
                            if (ret.FirstOrDefault(item => item.Name == newItem.Name) == null)
                            {
                                ret.Add(newItem);
                            }
                        }
                    }

                }

                return ret.ToArray();
            }
        }
        /// <summary>
        /// Builds folder entries for every category prefix of each factory filter, chaining each
        /// entry to its parent. For example, categories {"A", "B"} under root R add folder R\A with
        /// parent R, then R\A\B with parent R\A.
        /// </summary>
        private static void BuildDynamicFolders(string reportContextId, ReportDefinition report, CompositeSelectStatement jss, IReportFilter[] factoryFilters)
        {
            lock (GetLockObject(reportContextId))
            {
                foreach (ISpecifiedCategoryReportFilter f in factoryFilters.OfType<ISpecifiedCategoryReportFilter>())
                {
                    if (f != null)
                    {
                        // Build the dynamic folders 
                        string currentFolder = DaltaBex.SystemFolderID;

                        string[] categories  = f.Category;
                        if (categories != null)
                        {
                            foreach (string category in categories)
                            {
                                FolderInfo info = new FolderInfo();
                                info.ParentFolderID = currentFolder;
                                // The running path is the FolderID, built in the same
                                // root-plus-backslash form AddToRegistrationByPath uses, so a
                                // folder id can be passed back to GetElementInfosByPath to list
                                // the filters filed there.
                                info.FolderID = currentFolder = currentFolder + "\\" + category;
                                info.FolderName = category;
                                info.FolderType = f is IReportDataSource ? ReportElementType.DataSource : ReportElementType.ReportFilter;
                                List<FolderInfo> list = GetDynamicFolders(reportContextId);
                                // Whether a folder already shared by another filter is skipped
                                // here depends on FolderInfo's equality, since List.Contains
                                // compares with Equals.
                                if (!list.Contains(info))
                                {
                                    list.Add(info);
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Returns the dynamic folders of the given type whose parent is parentFolderID, which lets
        /// a client walk the folder tree one level at a time.
        /// </summary>
        private static IEnumerable<FolderInfo> GetChildFolders(string reportContextId, string parentFolderID, ReportElementType folderType)
        {
            lock (GetLockObject(reportContextId))
            {
                return GetDynamicFolders(reportContextId).Where(f => f.FolderType == folderType && f.ParentFolderID == parentFolderID);
            }
        }


        /// <summary>
        /// Returns true as soon as any of the report's filters is an IFolderAwareFilter, and false
        /// when there are none, including when the filter list is empty.
        /// </summary>
        private bool ContainsFolderAwareFilter(ReportDefinition report)
        {
            foreach (IReportFilter id in report.Filters)
            {
                if (id is IFolderAwareFilter)
                    return true;
            }
            return false;
        }

        #endregion

        /// <summary>
        /// With a current user context the event is sent for that user's account id and the report
        /// context; without one, only the report context id addresses it.
        /// </summary>
        internal static void SendReportEvent(string reportContextId, IPlatformEvent message)
        {
            AbstractUserContext context = UserContextHolder.GetCurrent();
            if (context == null)
                ClientEventsService.SendEvent(reportContextId, message);
            else
                ClientEventsService.SendEvent(context.GetAccount().AccountID, reportContextId, message);
        }

        /// <summary>
        /// Turns property changes on a report or its parts into client events. A sender is tested
        /// against each type in turn, so one implementing several of them raises one event per
        /// matching type.
        /// </summary>
        private void OnReportPropertyChanged(ReportDefinition report, object sender, PropertyChangedEventArgs args)
        {
            string reportContextId_1 = InMemoryRegistration.GetRegistrationID(report);
            if (sender is ReportDefinition)
            {
                SendReportEvent(reportContextId_1, new ReportPropertyChanged()
                {
                    ReportContextId = reportContextId_1,
                    PropertyName = args.PropertyName
                });
            }
            // Filter events carry the filter's edit context id so the client can find the matching
            // editor. Only a Name change sends the new name itself; every other property is
            // reported by name alone.
            if (sender is IReportFilter)
            {
                IReportFilter rf = sender as IReportFilter;
                if (rf == null)
                    return;
                // if a filter is being changed, we need to get the corresponding edit context of the filter to send to the plugin
                string filterContextId = ReportHelper.GetEditContextForFilter(reportContextId_1, report.ReportFilters.GetFilterID(rf));
                // we don't need to send all changes to plugin, only send the changes if 
                // name is being changed, and if the field is list editor type. 
                // All others will be sent over by the rebuild all.
                if (args.PropertyName == "Name")
                {
                    SendReportEvent(reportContextId_1, new FilterNameChanged()
                    {
                        ReportContextId = reportContextId_1,
                        FilterContextId = filterContextId,
                        Name = rf.Name
                    });
                }
                else
                {
                    SendReportEvent(reportContextId_1, new FilterPropertyChanged()
                    {
                        ReportContextId= reportContextId_1,
                        FilterContextId = filterContextId,
                        PropertyName = args.PropertyName
                    });
                }
            }
            // Column events are keyed by the column's edit context. A change to FieldData becomes
            // a ColumnDefinitionChanged; any other property sends its name and the column's
            // current title.
            if (sender is ReportColumn)
            {
                ReportColumn col = sender as ReportColumn;
                string editColumnContextId = ReportHelper.GetEditContextForField(reportContextId_1, col.Id);
                if (args.PropertyName == "FieldData")
                {
                    SendReportEvent(reportContextId_1, new ColumnDefinitionChanged()
                    {
                        ReportContextId = reportContextId_1,
                        ColumnContextId = editColumnContextId
                    });
                }
                else
                {
                    SendReportEvent(reportContextId_1, new ColumnPropertyChanged()
                    {
                        ReportContextId = reportContextId_1,
                        ColumnContextId = editColumnContextId,
                        PropertyName = args.PropertyName,
                        Title = col != null ? col.Title : string.Empty
                    });
                }
            }
            // The chart's ObjectContextID is set to its edit context before the whole ChartInfo
            // goes out in the event, so the client receives a chart it can open for editing.
            if (sender is ChartInfo)
            {
                ChartInfo chartInfo = sender as ChartInfo;
                ChartPropertyChanged newMessage = new ChartPropertyChanged()
                {
                    ReportContextId = reportContextId_1
                };
                ((ChartInfo)sender).ObjectContextID = ReportHelper.GetEditContextForChart(reportContextId_1, chartInfo.Id);
                newMessage.NewChartInfo = chartInfo;
                SendReportEvent(reportContextId_1, newMessage);
            }
        }

        // Save Report Properties
        [UserCheck]
        public string SaveReportProperties(AbstractUserContext userContext, string reportContextId, ReportPropertyData reportPropertyData)
        {
            // Copies the snapshot, generated-API, paging and ordering settings from the client
            // data onto the report. A null id throws ArgumentNullException and an unknown report
            // throws a LoggedException.
            if (reportContextId == null)
                throw new ArgumentNullException("reportContextId");

            var report = ReportHelper.GetReport(reportContextId);
            if (report == null)
                throw new LoggedException(string.Format("invalid report '{0}'", reportContextId));
            
            report.EnableSnapshot = reportPropertyData.EnableSnapshot;
            report.TakeSnapshotOnSchedule = reportPropertyData.TakeSnapshotOnSchedule;
            report.SnapshotScheduleStartImmediately = reportPropertyData.SnapshotScheduleStartImmediately;
            report.SnapshotScheduleStartOn = reportPropertyData.SnapshotScheduleStartOn;
            report.SnapshotScheduleHours = reportPropertyData.SnapshotScheduleHours;
            report.SnapshotScheduleMinutes = reportPropertyData.SnapshotScheduleMinutes;
            report.SnapshotScheduleDays = reportPropertyData.SnapshotScheduleDays;

            report.GenerateRunApi = reportPropertyData.GenerateRunApi;
            report.GeneratedReportApiName = reportPropertyData.GeneratedReportApiName;
            report.GenerateRunStep = reportPropertyData.GenerateRunStep;
            report.GeneratedDataTypeName = reportPropertyData.GeneratedDataTypeName;

            report.UsePaging = reportPropertyData.UsePaging;
            report.RowsPerPage = reportPropertyData.RowsPerPage;

            report.Order = reportPropertyData.Order;
            report.OrderByField = reportPropertyData.OrderByField;

            // Settings such as paging and order change what the report produces, so any cached
            // output is discarded before the next run.
            ReportMatrixHelper.InvalidateCachedReportOutput(report);

            // The returned id is looked up again from InMemoryRegistration for the report instead
            // of echoing the caller's argument.
            reportContextId = InMemoryRegistration.GetRegistrationID(report);

            return reportContextId;
        }

        // Replace Date Column
        [UserCheck]
        public void ReplaceDateColumn(AbstractUserContext userContext, string reportContextId, string columnToReplaceId, string calcColumnTypeName)
        {
            // The underlying dataTable will be regenerated from the new filter data as we need to recalculate some associated values
            ReportHelper.GetReport(reportContextId).ClearTree();

            // The user context must be given, and the report and the column named by
            // columnToReplaceId must both exist; otherwise the method throws
            // InvalidOperationException.
            if (userContext == null)
                throw new ArgumentNullException("userContext");

            // get the report
            ReportDefinition report = ReportHelper.GetReport(reportContextId);
            if (report == null)
                throw new InvalidOperationException(String.Format("Invalid report id: '{0}'.", reportContextId));

            // get the column to be replaced
            ReportColumn columnToReplace = report.GetColumnByName(columnToReplaceId);
            if (columnToReplace == null)
                throw new InvalidOperationException(String.Format("Column '{0}' not found.", columnToReplaceId));

            // AssociatedColumnName old fieldname
            string oldDataSourceName = columnToReplace.DataSource;
            // The data source and field name are read before RemoveColumn, because the new
            // calculated column is bound to the same field.
            string oldFieldname = columnToReplace.FieldName;

            report.RemoveColumn(columnToReplace);

            // create the new column
            ReportColumn calcColumn = report.AddCalculatedColumnByTypeName(calcColumnTypeName);
            // An unknown calculated-column type yields null. In that case the old column is
            // already removed, but no new column is set up and no preview event is sent.
            if (calcColumn != null)
            {
                //update the new column
                SingleDateInlineField newDateColInlineField = calcColumn.InlineField as SingleDateInlineField;
                // Only a SingleDateInlineField is bound to the old source field; another
                // inline-field type keeps whatever defaults AddCalculatedColumnByTypeName gave it.
                if (newDateColInlineField != null)
                {
                    newDateColInlineField.SetDataSourceAndFieldName(oldDataSourceName, oldFieldname);
                    newDateColInlineField.FieldData = report.GetReportFieldDataInfo(oldDataSourceName, oldFieldname);
                }

                // This method must be below the assignment of the inline field !!! Do not change this order !!! AssociatedColumnName problem !!!
                calcColumn.RemoteContextId = ReportHelper.GetEditContextForField(reportContextId, calcColumn.Id);

                // Cached output and the client preview are both refreshed, because the new column
                // computes its values differently from the one it replaced.
                ReportMatrixHelper.InvalidateCachedReportOutput(report);

                // We recalculated the date column so we also have to recalculate the preivew table, this is totally new data so we just set the complete table to null
                SendReportEvent(reportContextId, new ReportPreviewDataChanged() { ReportContextId = reportContextId });
            }
        }
    }
}
