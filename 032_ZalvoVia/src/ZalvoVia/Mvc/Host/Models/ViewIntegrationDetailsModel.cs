namespace ZalvoVia.Mvc.Host.Models
{
    using System;
	using System.Web;
    using TorveNor;
    using TorveNor.Design.Report.Service.Comunication;
    using TorveNor.ServiceLayer;
    using TorveNor.ServiceLayer.Actions.Context;
    using TorveNor.ServiceLayer.Services.ConfigurationStorage;
    using TorveNor.ServiceLayer.Services.Contracts;
    using TorveNor.ServiceLayer.Services.Folder;
    using TorveNor.ServiceLayer.Utilities;
    using TorveNor.Utilities.Reflection;
    using TorveNor.Design.Form;
    using ZalvoVia.Mvc.Host.Helpers;
    using ZalvoVia.Security;
    using System.Net;
    using Welnotec.Web.ViewModel;
    using Newtonsoft.Json.Linq;
    using Newtonsoft.Json;
    using ZalvoVia.Mvc.Host.Controllers;
    using System.Web.Mvc;
    using System.Web.Routing;

    /// <summary>
    /// ViewIntegrationDetailsModel
    /// </summary>
    public class ViewIntegrationDetailsModel : BaseIntegrationModel
    {
        /// <summary>
        /// The run as options
        /// </summary>
        public string[] RunAsOptions = new string[] {"Service", "UI/Form"};

        /// <summary>
        /// The post to flow method options
        /// </summary>
        public string[] PostToFlowMethodOptions = new string[] { "GET", "POST"};
        
        /// <summary>
        /// Gets or sets the run as.
        /// </summary>
        /// <value>
        /// The run as.
        /// </value>
        public string RunAs { get; set; }

        /// <summary>
        /// Gets or sets the post to flow URL.
        /// </summary>
        /// <value>
        /// The post to flow URL.
        /// </value>
        public string PostToFlowUrl { get; set; }

        /// <summary>
        /// Gets or sets the post to flow method.
        /// </summary>
        /// <value>
        /// The post to flow method.
        /// </value>
        public string PostToFlowMethod { get; set; }

        /// <summary>
        /// Gets or sets the end point.
        /// </summary>
        /// <value>
        /// The end point.
        /// </value>
        public string EndPoint { get; set; }

        /// <summary>
        /// Gets or sets the type of the service API display.
        /// </summary>
        /// <value>
        /// The type of the service API display.
        /// </value>
        public DisplayType ServiceApiDisplayType { get; set; }

        /// <summary>
        /// Gets the service API display type options.
        /// </summary>
        /// <value>
        /// The service API display type options.
        /// </value>
        public DisplayType[] ServiceApiDisplayTypeOptions
        {
            // A fresh array of every DisplayType member is built on each read.
            get
            {
                // Adding a member to DisplayType adds it to the service API choices automatically.
                return Enum.GetValues(typeof(DisplayType)) as DisplayType[];
            }
        }

        /// <summary>
        /// Gets the rest data options.
        /// </summary>
        /// <value>
        /// The rest data options.
        /// </value>
        public RestDataOption[] RestDataOptions
        {
            // Unlike the enum-based option lists, this list is fixed by hand, so new
            // RestDataOption members do not appear until they are added here.
            get
            {
                // This order sets the order shown, with JSON first; Excel and Pdf are left out and
                // are offered only in the report list below.
                return new RestDataOption[] { RestDataOption.JSON, RestDataOption.XML, RestDataOption.Raw, RestDataOption.RawJson, RestDataOption.RawXml };
            }
        }

        /// <summary>
        /// Gets or sets the pages for folder.
        /// </summary>
        /// <value>
        /// The pages for folder.
        /// </value>
        public SilverlightPortalPage[] PagesForFolder { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether this <see cref="ViewIntegrationDetailsModel"/> is report.
        /// </summary>
        /// <value>
        ///   <c>true</c> if report; otherwise, <c>false</c>.
        /// </value>
        public bool IsReport { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether this <see cref="ViewIntegrationDetailsModel"/> is flow.
        /// </summary>
        /// <value>
        ///   <c>true</c> if flow; otherwise, <c>false</c>.
        /// </value>
        public bool IsPostToFlowBehavior { get; set; }

        /// <summary>
        /// Gets the rest data options for report.
        /// </summary>
        /// <value>
        /// The rest data options for report.
        /// </value>
        public RestDataOption[] RestDataOptionsForReport
        {
            // Reports get their own fixed list: XML comes first, the export formats Excel and Pdf
            // are added, and the raw formats are left out.
            get
            {
                // A new array is created on each read, so callers cannot change the shared choice
                // list.
                return new RestDataOption[] { RestDataOption.XML, RestDataOption.JSON,
                    RestDataOption.Excel, RestDataOption.Pdf };
            }
        }

        /// <summary>
        /// Gets or sets the selected rest data.
        /// </summary>
        /// <value>
        /// The selected rest data.
        /// </value>
        public RestDataOption SelectedRestData { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether [should generate service].
        /// </summary>
        /// <value>
        ///   <c>true</c> if [should generate service]; otherwise, <c>false</c>.
        /// </value>
        public bool ShouldGenerateService { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether [are rest API calls allowed].
        /// </summary>
        /// <value>
        ///   <c>true</c> if [are rest API calls allowed]; otherwise, <c>false</c>.
        /// </value>
        public bool AreRestApiCallsAllowed { get; set; }

        /// <summary>
        /// Gets or sets the options.
        /// </summary>
        /// <value>
        /// The options.
        /// </value>
        public string Options { get; set; }

        /// <summary>
        /// Gets or sets the theme file path.
        /// </summary>
        /// <value>
        /// The theme file path.
        /// </value>
        public string ThemeFilePath { get; set; }

        /// <summary>
        /// Gets or sets the step information.
        /// </summary>
        /// <value>
        /// The step infos.
        /// </value>
        public TorveNor.ServiceLayer.Services.ConfigurationStorage.StepInfo[] StepInfos { get; set; }
    }
}
