/*
 * Holds the JSON result and the print, export and drop-down data types for the HTML page area.
 * DecisionsJsonResult writes its Data to the response with Newtonsoft.Json instead of the base
 * JsonResult serializer. It first rejects a disallowed GET, then sets the content type and
 * encoding. PrintExportModel carries a print or export request as plain strings and a flag.
 * PrintExportSettings fixes its export choices in its constructor and leaves only RuntimeData
 * settable afterwards.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Net.Mime;
using System.Runtime.CompilerServices;
using System.ServiceModel;
using System.Web;
using System.Web.Mvc;
using System.Web.Optimization;
using System.Web.Routing;
using System.Web.Security;
using NorbeTix.UI.Core.FormDesignerModel;
using NorbeTix.UI.Core.HtmlControlModel;
using NorbeTix.UI.Forms;
using NorbeTix.UI.Remote;
using NorbeTix.UI.Utilities;
using ZalvoVia.MVC.Host.Controllers;
using ZalvoVia.Mvc.Host.Areas.HtmlPage.Models;
using ZalvoVia.Mvc.Host.Controllers;
using ZalvoVia.Mvc.Host.Helpers;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Flow.Mapping;
using TorveNor.Design.LocaleSettings;
using TorveNor.Design.Page;
using TorveNor.Design.Properties;
using TorveNor.Design.Report.Matrix;
using TorveNor.Design.Report.Service.Comunication;
using TorveNor.Design.Security;
using TorveNor.Design.Security.SecurityData;
using TorveNor.Licensing;
using TorveNor.ServiceLayer.Services.ContextData;
using TorveNor.ServiceLayer.Services.Folder;
using Newtonsoft.Json;
using Welnotec.Components.Page;
using Welnotec.Components.Page.Matrix;
using Silverdark.Cultures;

namespace ZalvoVia.Mvc.Host.Areas.HtmlPage.Controllers
{
    [DcDesignerRoute(RouteName = "Page", EnableDevelopmentRoute = false)]
    public partial class PageController : DecisionsController
    {
    }

    /// <summary>
    /// Plain text and value pair for a drop-down entry.
    /// </summary>
    public class DropDownData
    {
        public string DropDownDataText { get; set; }
        public string DropDownDataValue { get; set; }
    }
    /// <summary>
    /// Plain pair of an approver type and an approver name.
    /// </summary>
    public class Approver
    {
        public string ApproverType { get; set; }
        public string ApproverName { get; set; }
    }
}

namespace ZalvoVia.Mvc.Host.Areas.HtmlPage.Controllers
{
    /// <summary>
    /// Replaces JsonResult serialization with Newtonsoft.Json while keeping the base GET check and
    /// the ContentType and ContentEncoding properties.
    /// </summary>
    public class DecisionsJsonResult : JsonResult
    {
        /// <summary>
        /// Message thrown by ExecuteResult when a GET arrives while JsonRequestBehavior is DenyGet.
        /// </summary>
        public const string JsonRequest_GetNotAllowed = "This request has been blocked because sensitive information could be disclosed to third party web sites when this is used in a GET request. To allow GET requests, set JsonRequestBehavior to AllowGet.";

        /// <summary>
        /// Initializes a new instance of the DecisionsJsonResult class.
        /// </summary>
        public DecisionsJsonResult()
        {
            this.MaxJsonLength = Int32.MaxValue;
            this.RecursionLimit = 100;
        }

        /// <summary>
        /// Initializes a new instance of the DecisionsJsonResult class.
        /// </summary>
        /// <param name="data">Data</param>
        public DecisionsJsonResult(object data)
            : this()
        {
            // Chains to the parameterless constructor, so the length and recursion settings are
            // applied before Data is stored.
            this.Data = data;
        }
        /// <summary>
        /// Both checks throw before the response is touched, so a rejected call sets no content
        /// type or encoding.
        /// </summary>
        public override void ExecuteResult(ControllerContext context)
        {
            if (context == null)
            {
                throw new ArgumentNullException("context");
            }
            // DenyGet is the JsonResult default. The method name is compared ignoring case, so
            // "get" is refused like "GET"; other methods such as POST pass.
            if ((JsonRequestBehavior == JsonRequestBehavior.DenyGet) && String.Equals(context.HttpContext.Request.HttpMethod, "GET", StringComparison.OrdinalIgnoreCase))
            {
                throw new InvalidOperationException(JsonRequest_GetNotAllowed);
            }
            HttpResponseBase response = context.HttpContext.Response;
            // An empty or null ContentType falls back to application/json.
            if (!String.IsNullOrEmpty(this.ContentType))
            {
                response.ContentType = ContentType;
            }
            else
            {
                response.ContentType = "application/json";
            }

            // When ContentEncoding is null, the response keeps whatever encoding it already has.
            if (this.ContentEncoding != null)
            {
                response.ContentEncoding = this.ContentEncoding;
            }
            // With null Data nothing is written, so the body is empty although the content type is
            // still set.
            if (this.Data != null)
            {
                // IsoDateTimeConverter writes DateTime values as ISO 8601 strings.
                response.Write(JsonConvert.SerializeObject(this.Data, new Newtonsoft.Json.Converters.IsoDateTimeConverter()));
            }
        }
    }
}

namespace ZalvoVia.Mvc.Host.Areas.HtmlPage.Controllers
{
    /// <summary>
    /// Print or export request data; Data is a raw string and ForDownload is a flag.
    /// </summary>
    public class PrintExportModel
    {
        public string InstanceId { get; set; }
        public string PrintContextId { get; set; }
        public bool ForDownload { get; set; }
        public string Data { get; set; }
    }
    /// <summary>
    /// Sealed settings object whose values, apart from RuntimeData, can only be set through the
    /// constructor.
    /// </summary>
    public sealed class PrintExportSettings
    {
        public string FolderId { get; private set; }
        public string PageOrReportContextId { get; private set; }

        public bool IsPage { get; private set; }
        /// <summary>
        /// The only public setter, so the runtime data can be attached after construction.
        /// </summary>
        public Dictionary<string, DataPair[]> RuntimeData { get; set; }
        public PrintContextType ExportType { get; private set; }
        public string SelectedView { get; private set; }
        public string PrintTemplateId { get; private set; }
        /// <summary>
        /// Nullable, so a missing page size stays null rather than taking the enum's first value.
        /// </summary>
        public PDFPageSize? PageSize { get; private set; }
        public PDFPageOrientation? PageOrientation { get; private set; }

        /// <summary>
        /// pageSize and pageOrientation are optional and stay null when omitted.
        /// </summary>
        public PrintExportSettings(string folderId, bool isPage, string pageOrReportContextId, PrintContextType exportType, string selectedView,
                                   string templateId, PDFPageSize? pageSize = null, PDFPageOrientation? pageOrientation = null)
        {
            FolderId = folderId;
            IsPage = isPage;
            PageOrReportContextId = pageOrReportContextId;
            ExportType = exportType;
            SelectedView = selectedView;
            PrintTemplateId = templateId;

            PageSize = pageSize;
            PageOrientation = pageOrientation;
        }
    }
}
