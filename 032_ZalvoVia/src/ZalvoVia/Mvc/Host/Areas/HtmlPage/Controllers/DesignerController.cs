using TorveNor.Utilities;
using ZalvoVia.Mvc.Host.Areas.HtmlPage.Models;
using Welnotec.Designers.Forms.CoreDesigners.HtmlDesigners.Binding;
using ZalvoVia.Mvc.Host.Constants;
using ZalvoVia.Mvc.Host.Controllers;
using ZalvoVia.Mvc.Host.Helpers;
using System.Web.Mvc;
using TorveNor;
using TorveNor.Data.DataTypes;
using Welnotec.Designers.Forms.ExpressionEditor;
using TorveNor.Design.Flow.Mapping;
using TorveNor.Design.Configuration.Types;
using TorveNor.Design.ConfigurationStorage;
using RalroRel.ExportResources;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.ServiceLayer.Services.ContentRepository;
using Welnotec.Designers.Forms.HtmlFormComponentDesigner;
using ZalvoVia.Mvc.Host.Models.Tree;
using TorveNor.Design.Report.Service;
using ZalvoVia.Security;

namespace ZalvoVia.Mvc.Host.Areas.HtmlPage.Controllers
{
    public class DesignerController : DecisionsController
    {
        /// <summary>
        /// Returns the columns of the given report for the current user as JSON, allowing GET
        /// requests. addColumnCallBack is not used.
        /// </summary>
        public ActionResult GetQuickAddColumnStep(string reportContextId, string addColumnCallBack)
        {
            var service = ServiceHolder.ReportService;
            return new DecisionsJsonResult()
            {
                Data = service.GetColumnsForReport(ContextHolder.GetCurrentUserContext(), reportContextId)
                , JsonRequestBehavior = JsonRequestBehavior.AllowGet
            };
        }
    }
}
