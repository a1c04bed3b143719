/*
 * Renders forms and components by wrapping each component in a typed view model and resolving a
 * Razor view for its runtime type. It also keeps report view configuration up to date in the
 * control data cache. DisplayForm either walks a chain of background surfaces into one background
 * form view or hands the form root to DisplayComponent. DisplayComponent picks its view through
 * GetViewName, which memoizes lookups in availableViews and falls back to FindRegisteredView.
 * FindRegisteredView fills the static registeredView map once, by reflection over
 * IViewRegistration implementations. The report methods read the configuration from the stored
 * dynamic context or from the cached ReportContextInfo for a context id, apply the client's
 * grouping, sorting, filtering and widths, and write updated contexts back to the cache.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Configuration;
using System.Dynamic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Web;
using System.Web.Helpers;
using System.Web.Mvc;
using System.Web.UI;
using System.Xml.Linq;
using NorbeTix.UI.Forms;
using ZalvoVia.Mvc.Host.Helpers;
using ZalvoVia.Mvc.Host.Areas.HtmlPage.Models;
using ZalvoVia.Mvc.Host.Controllers;
using ZalvoVia.Mvc.Host.Extensions.UI;
using ZalvoVia.Mvc.Host.Filters;
using ZalvoVia.Mvc.Host.Models;
using ZalvoVia.Mvc.Host.Models.Drilling;
using ZalvoVia.Mvc.Host.Models.PropertyGrid;
using ZalvoVia.Mvc.Host.Models.Reports;
using ZalvoVia.Security;
using TorveNor.ServiceLayer;
using TorveNor.Web;
using Welnotec.Designers.Forms.Containers;
using Welnotec.Designers.UI.Dashboards;
using TorveNor;
using TorveNor.ComponentData.Overrides;
using TorveNor.Design.ConfigurationStorage;
using TorveNor.Design.ConfigurationStorage.DataGraph;
using TorveNor.Design.Flow;
using TorveNor.Design.Report;
using TorveNor.Design.Report.Service.Comunication;
using TorveNor.ServiceLayer.Services.Context;
using TorveNor.ServiceLayer.Services.ContextData;
using TorveNor.ServiceLayer.Services.Cultures;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Utilities;
using TorveNor.Utilities.Data;
using TorveNor.Utilities.Security;

namespace ZalvoVia.Mvc.Host.Areas.HtmlPage.Controllers
{
    public partial class PageController : DecisionsController
    {

        #region Forms
        /// <summary>
        /// Two paths are possible. With a background id, the form root and every background surface
        /// are wrapped around one parent model that carries FormId and FormInstanceId, and they
        /// render in one background view. Without one, the root goes to DisplayComponent with a
        /// fresh model.
        /// </summary>
        public ActionResult DisplayForm(string formSessionId, object component, SilverlightPageViewModel model, DataPair[] formDataPair, string formId, string formInstanceId, string flowTrackingId)
        {
            // A null array is treated as empty. Two pairs with the same Name make ToDictionary
            // throw an ArgumentException.
            IDictionary<string, object> data = (formDataPair ?? Array.Empty<DataPair>()).ToDictionary(d => d.Name, d => d.OutputValue);

            var viewModel = new SilverlightComponentModel()
            {
                UserContext = ContextHolder.GetCurrentUserContext(),
                IsForm = true,
                FormId = formId,
                FormData = data.ToDictionary(entry => entry.Key, entry=> entry.Value),
                FormInstanceId = formInstanceId
            };

            if (!String.IsNullOrEmpty(model.FormBackgroundId))
            {
                string formBackgroundId = model.FormBackgroundId;
                var formBackgroundSilverlightComponents = new List<SilverlightComponentModel>();
                // Follows a chain in which each fetched surface names its own next background. For
                // example, the form points to B, B points to C and C has none, so the list ends up
                // as [B, C], nearest first.
                while (!String.IsNullOrEmpty(formBackgroundId))
                {
                    try
                    {
                        var backgroundPageModel = new SilverlightPageViewModel();
                        var data2 = ServiceHolder.FormService.GetFormSessionBackgroundSurface(UserContextHolder.GetCurrentUserContext(), formSessionId, formBackgroundId);
                        ObjectGraphSerializer.Deserialize<SilverlightPageViewModel>(data2, backgroundPageModel, ReferenceUpdatePolicy.CreateNewIdentity);
                        var backgroundModel = GetComponentModel(viewModel, backgroundPageModel.Root);
                        // The id the surface was fetched by is stamped onto its model, because the
                        // deserialized page itself only holds the id of the next background.
                        backgroundModel.FormBackgroundId = formBackgroundId;
                        formBackgroundSilverlightComponents.Add(backgroundModel);
                        formBackgroundId = backgroundPageModel.FormBackgroundId;
                    }
                    catch (Exception)
                    {
                        // Any failure while fetching or deserializing ends the chain quietly.
                        // Surfaces already collected are still rendered.
                        formBackgroundId = null;
                    }
                }
                // flowTrackingId reaches the view only on this path.
                var backgroundFormModel = new BackgroundFormModel
                {
                    ComponentModels = formBackgroundSilverlightComponents.ToArray(),
                    ParentModel = GetComponentModel(viewModel, model.Root),
                    FlowtrackingId = flowTrackingId
                };

                return this.View("~/Areas/HtmlPage/Views/Page/_FormWithBackgroundView.cshtml", backgroundFormModel);
            }

            // This model has no FormId or FormInstanceId. FormBackgroundId is empty here, because
            // a non-empty value returned above.
            return DisplayComponent(model.Root, new SilverlightComponentModel()
            {
                UserContext = ContextHolder.GetCurrentUserContext(),
                IsForm = true,
                FormData = data.ToDictionary(entry => entry.Key, entry => entry.Value),
                FormBackgroundId = model.FormBackgroundId
            });
        }


        /// <summary>
        /// Builds TypedSilverlightComponentModel&lt;T&gt;, closed over root's runtime type, when
        /// that type has a (T, SilverlightComponentModel) constructor, and falls back to the
        /// untyped model otherwise. DisplayComponent repeats this logic inline. A null root throws
        /// at GetType.
        /// </summary>
        private static SilverlightComponentModel GetComponentModel(SilverlightComponentModel parentModel, SilverFormComponentBase root)
        {

            var typedModelType = typeof(TypedSilverlightComponentModel<>).MakeGenericType(root.GetType());
            SilverlightComponentModel viewModel;
            var modelConstructor = typedModelType.GetConstructor(new[] { root.GetType(), typeof(SilverlightComponentModel) });
            if (modelConstructor != null)
            {
                viewModel = (SilverlightComponentModel) modelConstructor.Invoke(new object[] { root, parentModel });
            }
            else
            {
                viewModel = new SilverlightComponentModel(root, parentModel);
            }


            return viewModel;
        }

        /// <summary>
        /// Because of ChildActionOnly, this action can only be called from a view as a child
        /// action. A null component yields null, so nothing is rendered.
        /// </summary>
        [ChildActionOnly]
        public ActionResult DisplayComponent(object component, SilverlightComponentModel parentModel,
            object layoutProperties = null, bool dontAppendMobileViewName = false, bool isDrillView = false)
        {
            if (component == null) return null;
            // split 5.x - backwards compatibility
            if (component is SilverContainerChildInfo) 
                return this.DisplayComponent(((SilverContainerChildInfo)component).Child, parentModel, null, false, false);


            if (parentModel == null) parentModel = new SilverlightComponentModel()
            {
                UserContext = ContextHolder.GetCurrentUserContext()
            };

            // Backwards compatibility for the layout properties being given as ViewData, B-15618
            if (layoutProperties != null)
            {
                // The public properties of the given object are copied into a case-insensitive
                // dictionary in ViewData. For example, new { Width = 100 } can be read as
                // LayoutProperties["width"] = 100. ViewData.Add throws if "LayoutProperties" is
                // already present in this controller's ViewData.
                var layoutProps = TypeDescriptor.GetProperties(layoutProperties);
                if (layoutProps.Count > 0)
                {
                    var dictionary = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);
                    foreach (PropertyDescriptor prop in layoutProps)
                    {
                        var value = prop.GetValue(layoutProperties);
                        dictionary.Add(prop.Name, value);
                    }
                    this.ViewData.Add("LayoutProperties", dictionary);
                }
            }


            //Mobile: sets the property at ViewBag so that child components
            //could use this value. 
            ViewBag.IsMobileRequest = (bool)IsMobileRequest;
            var typedModelType = typeof(TypedSilverlightComponentModel<>).MakeGenericType(component.GetType());
            SilverlightComponentModel viewModel = null;
            var modelConstructor = typedModelType.GetConstructor(new[] { component.GetType(), typeof(SilverlightComponentModel) });
            if (modelConstructor != null)
                viewModel = (SilverlightComponentModel)modelConstructor.Invoke(new object[] { component, parentModel });
            else
                viewModel = new SilverlightComponentModel(component, parentModel);

            // GetViewName is called twice; the second call is answered from availableViews.
            // IsDrillView is set in ViewBag only when a real view was found.
            if (!String.IsNullOrEmpty(GetViewName(component)))
            {
                ViewBag.IsDrillView = isDrillView;
                string viewName = GetViewName(component);

                // ensure that the usercontext is passed to the view if not already set.
                if (viewModel.UserContext == null)
                {
                    viewModel.UserContext = ContextHolder.GetCurrentUserContext();
                }

                return this.View(viewName, viewModel);
            }
            else
            {
                // Types without any resolvable view still render through a generic placeholder
                // view.
                return this.View("~/Areas/HtmlPage/Views/Page/UnknownItemView.cshtml", viewModel);
            }

        }

        /// <summary>
        /// The cache key is the type's full name, plus ".mobile" for mobile requests, so mobile and
        /// desktop results are stored separately even though the name is computed the same way.
        /// Misses are cached as null, so the disk and the registration scan are not checked again
        /// for that key. A null model throws.
        /// </summary>
        public string GetViewName(object model)
        {
            string modelTypeFullName = model.GetType().FullName;
            if (this.IsMobileRequest)
            {
                modelTypeFullName += ".mobile";
            }
            // Cache the result for performance
            if (availableViews.ContainsKey(modelTypeFullName))
                return availableViews[modelTypeFullName];

            // Form components name their own view. Other types use their type name plus "View", so
            // a type ChartPart leads to a check for
            // ~/Areas/HtmlPage/Views/Page/ChartPartView.cshtml.
            var viewName = model is SilverFormComponentBase ? ((SilverFormComponentBase) model).MVCViewName : string.Format("{0}View", model.GetType().Name);

            // Check if the viewName exists
            string m = Server.MapPath(String.Format("~/Areas/HtmlPage/Views/Page/{0}.cshtml", viewName));
            // When the file exists, the bare view name is returned and the view engine resolves it
            // against this controller's view locations.
            if (System.IO.File.Exists(m))
            {
                availableViews[modelTypeFullName] = viewName;
                return viewName;
            }

            // Last attempt: See if someone registered a viewname for this type
            var registeredViewName = FindRegisteredView(model.GetType().FullName);
            if (!string.IsNullOrEmpty(registeredViewName))
            {
                // The registered value is used as an area path. For example, a registration
                // "Custom/Views" with the view name ChartPartView gives
                // ~/Areas/Custom/Views/ChartPartView.cshtml.
                var areaViewName = string.Format("~/Areas/{0}/{1}.cshtml", registeredViewName, viewName);
                availableViews[modelTypeFullName] = areaViewName;
                return areaViewName;
            }

            availableViews[modelTypeFullName] = null;
            return null;
        }

        /// <summary>
        /// Returns the cached registration for a type full name. The registration scan runs only
        /// while the map is empty. Afterwards the marker key and every recorded miss keep Count
        /// above zero. Unknown types are stored as null so they never trigger another scan.
        /// </summary>
        public static string FindRegisteredView(string viewType)
        {
            if (registeredView.ContainsKey(viewType))
                return registeredView[viewType];

            if (registeredView.Count == 0)
                LoadRegisteredViews();
            // if the cached items count is 0 (would have been done above), the item is not stored
            // this is to ensure that we avoid calling LoadRegisteredViews over and over.
            if (!registeredView.ContainsKey(viewType))
                registeredView.Add(viewType, null);

            return registeredView[viewType];

        }
        internal static void LoadRegisteredViews()
        {
            // To track that we did load views in case we didn't find any 
            // (so that LoadRegisteredViews doesn't get called again for each control)
            if (!registeredView.ContainsKey(string.Empty))
                registeredView[string.Empty] = null;

            // Assemblies whose full name starts with "System", in any case, are skipped.
            var assemblies = AppDomain.CurrentDomain.GetAssemblies().ToList()
                .Where(t => !t.FullName.StartsWith("System", StringComparison.OrdinalIgnoreCase));

            var allTypes = new List<Type>();

            foreach (var assembly in assemblies)
            {
                // GetTypes can throw for assemblies whose types fail to load. Such an assembly
                // then contributes nothing.
                try
                {
                    var types = assembly.GetTypes().Where(t => typeof(IViewRegistration).IsAssignableFrom(t) && !t.IsInterface);

                    allTypes.AddRange(types);
                }
                catch (Exception)
                {
                    //ignore errors
                }
            }


            foreach (var type in allTypes)
            {
                // Each implementing type is created through its parameterless constructor.
                var objectInstance = Activator.CreateInstance(type);
                if (objectInstance is IViewRegistration viewRegistration)
                {
                    var viewRegistrations = viewRegistration.GetViewsAreaRegistration();
                    foreach (var typePair in viewRegistrations)
                    {
                        // Entries with a null type are skipped. When two registrations name the
                        // same type, the one processed later overwrites the earlier one.
                        if (typePair.Key != null)
                            registeredView[typePair.Key.FullName] = typePair.Value;

                    }
                }
            }

        }
        #endregion

        #region Helper methods


        /// <summary>
        /// Only a string containing '#', longer than 7 characters, whose text after the first
        /// character parses as a hex int loses the two characters after the first one. For example,
        /// "#FF112233" becomes "#112233". "#AABBCCDDEE" is too large for an int and is returned
        /// unchanged, as is "#123456".
        /// </summary>
        [Obsolete("This method is a duplicate of HtmlHelperExtensions.GetSixDigitHexColor")]
        private string getSixDigitHexColorCode(string colorCode)
        {
            if (!string.IsNullOrEmpty(colorCode) && colorCode.Contains("#") && colorCode.Length > 7)
            {
                int num;
                bool isValid = int.TryParse(colorCode.Remove(0, 1), NumberStyles.HexNumber, CultureInfo.InvariantCulture, out num);
                if (isValid)
                {
                    return colorCode.Remove(1,2);
                }
            }
            return colorCode;
        }
        #endregion

        #region Reports

        /// <summary>
        /// Fetches report configuration information from the stored report context, the cache, or both.
        /// If the context ID isn't null, it checks the cache for the relevant current state information
        /// and uses that if it's available, which applies to instances where the report has been paginated, 
        /// sorted, filtered, or had its [Pagination] toggled.
        /// 
        /// Otherwise the stored report context is used. If no configuration is available,
        /// a default configuration is returned.
        /// </summary>
        /// <param name="reportId">The ID for the report.  Necessary for fetching the stored report context</param>
        /// <param name="contextId">The context ID returned at initial report generation.  If null, only the stored report context is used</param>
        /// <returns>An updated ReportViewConfiguration to view with</returns>
        private ReportViewConfiguration GetStoredReportViewConfiguration(string reportId, string contextId, string folderId, bool isDrill)
        {
            // If neither source yields a configuration, this empty instance is returned.
            var reportViewConfiguration = new ReportViewConfiguration();
            var reportViewContext = GetStoredReportContext(reportId, folderId, isDrill);

            if (!string.IsNullOrEmpty(contextId))
            {
                // A cached ReportContextInfo for contextId takes priority over the stored context.
                // The cast throws if the cached Model is of another type.
                ControlDataModel controlModel = ControlDataCache.GetControlData(contextId);
                if (controlModel != null)
                {
                    var info = (ReportContextInfo)controlModel.Model;
                    if (info != null)
                    {
                        reportViewContext = info.ReportViewContext;
                    }
                }
            }
            if (reportViewContext != null)
            {
                if (reportViewContext.Configuration != null)
                    reportViewConfiguration = reportViewContext.Configuration;
            }
            return reportViewConfiguration;
        }

        /// <summary>
        /// Returns the stored report view context for the report ID in question, if it has been set.
        /// </summary>
        private ReportViewContext GetStoredReportContext(string reportId, string folderId, bool isDrill)
        {
            // The key combines the three inputs. For example, reportId R1, folderId F1 and isDrill
            // false give "DynamicContextID_R1_F1_Default". A registered object of another type
            // yields null.
            return DynamicObjectContextProvider.GetRegisteredObject(string.Format("{0}{1}_{2}_{3}", new object[] { "DynamicContextID_", reportId, folderId, isDrill ? "Drill" : "Default" })) as ReportViewContext;
        }
        /// <summary>
        /// Applies the provided configuration data and updates the report view context
        /// for the requested page.
        /// </summary>
        public void UpdateReportConfigurationAsync(BaseReportConfigurationUpdateModel model, ReportTextOutputType reportTextType = ReportTextOutputType.RTF)
        {
            ControlDataModel m = ControlDataCache.GetControlData(model.ReportContextId);
            if (m == null) 
                return;
            var info = (ReportContextInfo)m.Model;
            if (info == null)
                return;

            var reportViewContext = info.ReportViewContext;

            model.UpdateConfiguration(reportViewContext.Configuration);
            // PageIndex is treated as 1-based and clamped. For example, 3 becomes 2, and 0 or a
            // negative value becomes 0.
            info.ReportViewContext = ServiceHolder.ReportViewService.UpdateReportViewInfo(ContextHolder.GetCurrentUserContext(), model.ReportContextId, reportViewContext.Configuration, Math.Max(0, model.PageIndex - 1), reportTextType);
        }


        /// <summary>
        /// Parses client filter text into name/value pairs. Null, empty or whitespace input gives
        /// an empty list. For example, "Amount||10,Status||Open" gives two pairs. In "a||b||c",
        /// everything after the second part is ignored, so the value is "b".
        /// </summary>
        private static List<DataPair> ParseReportConfigurationData(string stringData)
        {
            // Decoding happens after splitting, per name and value. Encoded commas or "||" in the
            // data therefore stay inside their part.
            var pairs = new List<DataPair>();

            if(!string.IsNullOrWhiteSpace(stringData))
            { 
                var splitPairs = stringData.Split(',');
            foreach (var pair in splitPairs)
            {
                    // Each comma-separated item must look like "name||value". An item without "||"
                    // has no second part, so values[1] throws. Name and value are URL-decoded after
                    // splitting, so an encoded comma inside a value stays in the pair.
                    var values = pair.Split(new[] { "||" }, StringSplitOptions.None);
                    var fieldName = HttpUtility.UrlDecode(values[0]);
                    // The name is cut at the index splitter so it matches a column's FieldName.
                    fieldName = GetActualFieldname(fieldName);

                    var dataPair = new DataPair();
                dataPair.Name = fieldName;
                    dataPair.OutputValue = HttpUtility.UrlDecode(values[1]);
                pairs.Add(dataPair);
            }
            }
            return pairs;
        }

        /// <summary>
        /// Updates the report view configuration based on information provided by a client.
        /// </summary>
        /// <param name="contextId">The context ID for instanced reports. If this is null, only the stored report context is used.</param>
        /// <param name="sortingOptions">If not null, this will apply sorting filters on ViewConfiguration</param>
        /// <param name="groupingOPtions">If not null, this will apply grouping filters on ViewConfiguration</param>
        /// <returns>A full ReportViewConfiguration object.  The controller uses this to inform JSON output for both column width and miscellaneous configuration options.</returns>
        public ReportViewConfiguration updateReportConfiguration(string reportId, string contextId, string folderId,
                string sortingOptions, string groupingOPtions, string filteringOptions, bool isDrill = false,
                ReportColumnWidthModel[] columnWidthOptions = null)
        {
            // The returned configuration is mutated in place: groups and sorts are replaced, every
            // column's filter text is reset, and sort orders and widths change per column. Only
            // the three option strings take part.
            ReportViewConfiguration configuration = GetStoredReportViewConfiguration(reportId, contextId, folderId, isDrill);
            // We read the filter options once to save on cycles.
            var filterDataPairs = ParseReportConfigurationData(filteringOptions);

            var grouping = new List<string>();
            var sorting = new List<string>();
            // Null grouping options leave Groups untouched, while an empty string clears them. For
            // example, "Region,,Year" gives ["Region", "Year"].
            if (groupingOPtions != null) {
                var grOPt = groupingOPtions.Split(',');
                foreach (var value in grOPt)
                {
                    if (String.IsNullOrEmpty(value))
                        continue;
                    string fieldName = value;
                    fieldName = GetActualFieldname(fieldName);
                    grouping.Add(fieldName);
                }
                configuration.Groups = grouping.ToArray();
            }
            // Sort items have the form "field@direction". Items without '@' are ignored, and the
            // first item for a field wins. For example, "Amount@desc,Name@asc,Amount@asc" gives
            // the sorting [Amount, Name] with Amount mapped to desc.
            Dictionary<string, string> order = new Dictionary<string, string>();//key [fieldName; value [IDesc and so on
            if (sortingOptions != null)
            {
                var returnValue1 = sortingOptions.Split(',');
                foreach (var value in returnValue1)
                {
                    if (String.IsNullOrEmpty(value))
                        continue;
                    if (value.Contains("@"))
                    {
                        string[] temp = value.Split('@');
                        string fieldName = temp[0];
                        fieldName = GetActualFieldname(fieldName);
                        string sortBy = temp[1];
                        if (!order.ContainsKey(fieldName))
                        {
                            sorting.Add(fieldName);
                            order.Add(fieldName, sortBy);
                        }
                    }
                        
                }
                // Cross-joins groups with sorts and keeps each sort field whose name contains a
                // group field name as a substring. Union then removes duplicates and appends the
                // other sort fields. For example, groups [Region] with sorts [Amount, RegionCode]
                // give [RegionCode, Amount]. Null sorting options leave Sorts untouched.
                var sort2 = from a2 in grouping from a1 in sorting select new { a1, a2 };
                var sort3 = from a in sort2 where a.a1.Contains(a.a2) select a.a1;
                if (grouping.Count == 0)
                    configuration.Sorts = sorting.ToArray();
                else
                {
                    configuration.Sorts = sort3.Union(sorting).ToArray<string>();
                }
            }

            if (configuration != null)
                if (configuration.Columns != null)
                    foreach (var col in configuration.Columns)
                    { //this one cycle is iterating from ReportColumnInfo.Columns
                        // Only when sorting options were given, a column gets Ascending or
                        // Descending only for the exact lowercase "asc" or "desc". Any other
                        // direction, or a column missing from the sort items, resets it to None.
                        if (sortingOptions != null) { 
                        var sortValue = order.FirstOrDefault(a => a.Key == col.FieldName);
                        if (sortValue.Value == "asc") {
                            col.SortingOrder = SortOrder.Ascending;
                        }
                        else if (sortValue.Value == "desc") {
                            col.SortingOrder = SortOrder.Descending;
                        }
                        else {
                            col.SortingOrder = SortOrder.None;
                        };

                        }
                        // Every call rewrites all filters. A column without a matching pair,
                        // including every column when filteringOptions is null, has its FilterText
                        // cleared. The first pair for a field wins.
                        var filterValue = filterDataPairs.FirstOrDefault(b => b.Name == col.FieldName);
                        if (filterValue != null)
                        {
                            col.FilterText = (string) filterValue.OutputValue;
                        }
                        else
                        {
                            col.FilterText = null;
                        }
                        // Only the listed columns get new widths; the other columns keep their
                        // current width.
                        if (columnWidthOptions != null)
                        {
                            ReportColumnWidthModel widthValue = columnWidthOptions.FirstOrDefault(s => s.Name == col.FieldName);
                            if (widthValue != null) {
                            col.Width = widthValue.Width;
                            }

                        }

                    }
            // The culture is refreshed from the current user on every call, whatever options were
            // given.
            configuration.CultureName = UserSpecificCache.GetUserCulture().Name;

            return configuration;
        }

        

        /// <summary>
        /// Stores the provided information in the control data cache to be used later during report rendering.
        /// </summary>
        public ReportContextInfo UpdateReportViewerCache(string folderId, string reportContextId, ReportViewContext reportViewContext)
        {
            // A null context caches nothing and returns null.
            if (reportViewContext == null)
                return null;

            ReportContextInfo contextInfo = new ReportContextInfo(reportViewContext);

            // The ReportViewerSilverPart from the entry under reportContextId is carried over, and
            // the cast requires that entry's Model to be a ReportContextInfo. The new entry is
            // stored under the context's own ContextId, which can differ from reportContextId.
            ControlDataModel m = ControlDataCache.GetControlData(reportContextId);
            if (m != null)
            {
                var info = (ReportContextInfo)m.Model;
                contextInfo.ReportViewerSilverPart = info.ReportViewerSilverPart;
            }

            // ensure control data is stored
            ControlDataCache.Store(contextInfo.ReportViewContext.ContextId, new ControlDataModel()
            {
                Model = contextInfo,
                FolderId = folderId
            });
            return contextInfo;
        }

        /// <summary>
        /// Maps a number format to a composite format string. For example, Currency gives "{0:C}"
        /// and Percent gives "{0:P}". Any enum value not listed here gives null.
        /// </summary>
        public string GetNumberFormatString(NumberFormat numberFormat)
        {
            string formatString = null;

            if (numberFormat == NumberFormat.General)
            {
                formatString = "G";
            }
            else if (numberFormat == NumberFormat.Currency)
            {
                formatString = "C";
            }
            else if (numberFormat == NumberFormat.Float)
            {
                formatString = "F";
            }
            else if (numberFormat == NumberFormat.Integer)
            {
                formatString = "N";
            }
            else if (numberFormat == NumberFormat.Percent)
            {
                formatString = "P";
            }

            // The doubled braces produce literal braces, so "F" becomes "{0:F}".
            return formatString != null ? String.Format("{{0:{0}}}", formatString) : formatString;
        }

        /// <summary>
        /// Returns the first non-empty segment split off by NAME_INDEX_SPLITTER, which is the text
        /// before the first splitter when the name does not start with one. Names without the
        /// splitter are returned unchanged, and a null name throws.
        /// </summary>
        internal static string GetActualFieldname(string fieldName)
        {
            if (fieldName.Contains(NAME_INDEX_SPLITTER))
                return fieldName.Split(new[] { NAME_INDEX_SPLITTER }, StringSplitOptions.RemoveEmptyEntries)[0];
            return fieldName;
        }

        #endregion
    }
}
