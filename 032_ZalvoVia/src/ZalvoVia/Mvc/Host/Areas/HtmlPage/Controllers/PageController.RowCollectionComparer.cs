/*
 * Handles the report-related actions of the page controller and sorts row collections.
 * ReleaseDesignReportContext frees a design report context on the report service, then drops any
 * control data cached under the same id. GetChartSampleData yields fixed sample chart points.
 * RowCollectionComparer orders rows stored as string-keyed dictionaries by one or more fields,
 * each of which sorts ascending or descending. Two static string dictionaries are shared by every
 * instance of the controller in the process.
 */
using NorbeTix.UI.Controls.CodeEditor;
using NorbeTix.UI.Controls.Page;
using ZalvoVia.Mvc.Host.Areas.HtmlPage.Models;
using ZalvoVia.Mvc.Host.Controllers;
using ZalvoVia.Mvc.Host.Helpers;
using ZalvoVia.Mvc.Host.Models;
using TorveNor;
using TorveNor.Design.Form;
using TorveNor.Design.Flow.Mapping;
using TorveNor.Design.Flow;
using TorveNor.Design.Form.ComponentData.CompositeControls;
using TorveNor.Utilities;
using TorveNor.Utilities.Data;
using System.Collections;
using TorveNor.ServiceLayer.Utilities.Data;
using System.Collections.Generic;
using System.Web.Mvc;
using TorveNor.Design.Report;
using TorveNor.Design.Report.Service;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Actions;
using TorveNor.ServiceLayer.Actions.Common;
using TorveNor.ServiceLayer.Actions.Folder;
using TorveNor.ServiceLayer.Actions.System;
using TorveNor.ServiceLayer.Actions.Notification;
using TorveNor.ServiceLayer.Actions.ServiceCatalog;
using TorveNor.ServiceLayer.Actions.Settings;
using TorveNor.ServiceLayer.Actions.StartOptions;
using TorveNor.ServiceLayer.DataTransformation;
using TorveNor.ServiceLayer.Services.ConfigurationStorage;
using TorveNor.ServiceLayer.Services.Context;
using TorveNor.ServiceLayer.Services.ContextData;
using TorveNor.ServiceLayer.Services.ContextData.Binding;
using TorveNor.ServiceLayer.Services.ContextStore;
using TorveNor.ServiceLayer.Services.Diagnostic;
using TorveNor.ServiceLayer.Services.Diagnostic.Data;
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.ServiceLayer.Services.Notifications;
using TorveNor.ServiceLayer.Services.PageRenderer;
using TorveNor.ServiceLayer.Services.Repositories;
using TorveNor.ServiceLayer.Services.Search;
using TorveNor.ServiceLayer.Services.ServerSettings;
using TorveNor.ServiceLayer.Services.ServiceCatalog;
using TorveNor.ServiceLayer.Services.ServiceStateCache;
using TorveNor.ServiceLayer.Services.System.SystemLevelObject;
using TorveNor.ServiceLayer.Utilities;
using ZalvoVia.Security;
using TorveNor.Utilities.Data.Model;
using Welnotec.Components.Page.Matrix;
using Welnotec.Components.Page.ReportViewer;
using Silverdark.Proxy;
using System;
using System.Threading;
using NorbeTix.UI.Controls.Page.Report;
using NorbeTix.UI.Core.FormDesignerModel;
using Silverlight.Plugin.GoogleMapsPlugin;
using Silverlight.Plugin.GoogleMapsPlugin.Actions;
using TorveNor.ServiceLayer.Services.Editions;
using DecisionsFormsDesigner.LabelValue;
using Welnotec.Components.Page;
using Silverlight.Plugin.GoogleMapsPlugin.Labels;
using TorveNor.ServiceLayer.Services.Entity;
using TorveNor.ServiceLayer.Services.Entity.Schema;
using TorveNor.Attributes;
using TorveNor.ServiceLayer.Features.Lock;
using Silverdark.Designer.Forms.Model;
using Welnotec.Components.Page.SitemapPlugin;
using TorveNor.ServiceLayer.Services.FolderRules;
using TorveNor.ServiceLayer.Services.Folder.Rules;
using TorveNor.ServiceLayer.Services.DataActions;
using TorveNor.Design.Flow.CoreSteps;
using NorbeTix.UI.Controls.PageRenderer;
using TorveNor.Data.Security;
using System.ServiceModel;
using TorveNor.ServiceLayer.Security;
using System.Xml.Linq;
using TorveNor.ServiceLayer.Services.Security;
using TorveNor.Design.Report.Service.Comunication;
using TorveNor.ServiceLayer.Services.Folder.DependencyTracking;
using TorveNor.ServiceLayer.Services.ContextData.DataAccess;
using TorveNor.ServiceLayer.Services.ContextData.AccessRules;
using TorveNor.ServiceLayer.Services.ContextData.CascadingBind;
using System.Web;
using ZalvoVia.Mvc.Host.Helpers.Security;
using TorveNor.ServiceLayer.Services.PageRenderer.Runtime;
using WelnoNo.Core.Design.Report.Service;
using TorveNor.ServiceLayer.Services.HtmlPage;
using TorveNor.Design.ConfigurationStorage.Attributes;


namespace ZalvoVia.Mvc.Host.Areas.HtmlPage.Controllers
{
    public partial class PageController : DecisionsController
    {
        #region Reports Interaction
        /// <summary>
        /// The id names both the context held by the report service and the key in
        /// ControlDataCache, so one call clears both for the current user.
        /// </summary>
        public void ReleaseDesignReportContext(string reportContextId)
        {
            AbstractUserContext currentUserContext = ContextHolder.GetCurrentUserContext();

            var reportServiceClient = ServiceHolder.ReportService;
            reportServiceClient.ReleaseDesignReportContext(currentUserContext, reportContextId);
            // The cache is checked first, and Remove runs only when an entry exists, so an id with
            // nothing cached leaves the cache as it was.
            ControlDataModel cdm = ControlDataCache.GetControlData(reportContextId);

            if (cdm != null)
            {
                ControlDataCache.Remove(reportContextId);
            }
        }

        /// <summary>
        /// Yields five points, each a date in the current year turned into short-date text, paired
        /// with a fixed value. The dates are not in calendar order, so a caller that needs them
        /// ordered must sort them. Because this is a lazy iterator, the year is read from
        /// DateTime.Today each time the sequence is enumerated.
        /// </summary>
        public static IEnumerable<AggregatedDataItem> GetChartSampleData()
        {
            yield return new AggregatedDataItem(new DateTime(DateTime.Today.Year, 9, 6).ToShortDate(), 53, false);
            yield return new AggregatedDataItem(new DateTime(DateTime.Today.Year, 9, 2).ToShortDate(), 42, false);
            yield return new AggregatedDataItem(new DateTime(DateTime.Today.Year, 8, 21).ToShortDate(), 43, false);
            yield return new AggregatedDataItem(new DateTime(DateTime.Today.Year, 8, 30).ToShortDate(), 43, false);
            yield return new AggregatedDataItem(new DateTime(DateTime.Today.Year, 8, 22).ToShortDate(), 47, false);
        }
        #endregion

        /// <summary>
        /// Static, so the contents are shared by all requests and threads that use this controller
        /// type.
        /// </summary>
        private static SyncDictionary<string, string> registeredView = new SyncDictionary<string, string>();
        public static SyncDictionary<string, string> availableViews = new SyncDictionary<string, string>();

        /// <summary>
        /// A non-generic IComparer, so it can be passed to sorts that take IComparer, such as
        /// ArrayList.Sort or Array.Sort.
        /// </summary>
        internal class RowCollectionComparer : IComparer
        {
            /// <summary>
            /// Maps each sort field name to "asc" or "desc". The fields are compared in the order
            /// the dictionary enumerates them.
            /// </summary>
            private Dictionary<string, string> fieldsCollection;

            public RowCollectionComparer(string direction, string sortOnField)
            {
                fieldsCollection = new Dictionary<string, string>();

                // Example: sortOnField "Name@desc,Age" with direction "ASC" gives Name→desc and
                // Age→asc. Empty segments from doubled commas are dropped. A repeated field name
                // keeps the direction of its last occurrence.
                string[] fields = sortOnField.Split(new string[] { "," }, StringSplitOptions.RemoveEmptyEntries);

                foreach (string field in fields)
                {
                    // An explicit @asc or @desc suffix overrides the shared direction. A field
                    // with no suffix is ascending only when direction starts with "asc", compared
                    // case-insensitively.
                    if (field.EndsWith("@asc"))
                        fieldsCollection[field.Replace("@asc", "")] = "asc";
                    else if (!field.EndsWith("@desc") && direction != null && direction.StartsWith("asc", StringComparison.OrdinalIgnoreCase))
                        fieldsCollection[field.Replace("@desc", "")] = "asc";
                    else
                    {
                        // Reached for an explicit @desc, and also when a field has no suffix and
                        // direction is null or does not start with "asc". Descending is therefore
                        // the default.
                        fieldsCollection[field.Replace("@desc", "")] = "desc";
                    }
                }
            }

            /// <summary>
            /// Both arguments must be Dictionary&lt;string, object&gt; rows that contain every sort
            /// field. A missing key makes the indexer throw KeyNotFoundException.
            /// </summary>
            public int Compare(object x, object y)
            {
                foreach (var field in fieldsCollection)
                {
                    int result = -1;
                    object rowXFieldValue = (x as Dictionary<string, object>)[field.Key];
                    object rowYFieldValue = (y as Dictionary<string, object>)[field.Key];

                    // Two nulls count as a tie on this field, so the comparison moves on to the
                    // next field.
                    if (rowXFieldValue == null && rowYFieldValue == null)
                        continue;
                    // Null values sort after non-null ones, whatever the field's direction.
                    if (rowXFieldValue == null)
                        return 1;
                    if (rowYFieldValue == null)
                        return -1;

                    // Comparer with the current thread's culture compares strings in a
                    // culture-sensitive way and other values through IComparable. For descending
                    // order the arguments are swapped instead of the result being negated.
                    if (field.Value == "asc")
                        result = new Comparer(Thread.CurrentThread.CurrentCulture).Compare(rowXFieldValue, rowYFieldValue);
                    else
                        result = new Comparer(Thread.CurrentThread.CurrentCulture).Compare(rowYFieldValue, rowXFieldValue);

                    // The first field that differs decides the order. Later fields only break
                    // ties.
                    if (result != 0)
                        return result;
                }
                // Every sort field tied, including fields where both values were null, so the two
                // rows count as equal.
                return 0;
            }
        }
    }
}
