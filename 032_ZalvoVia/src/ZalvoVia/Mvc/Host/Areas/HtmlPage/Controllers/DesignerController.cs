using TorveNor.Utilities;
using ZalvoVia.Mvc.Host.Areas.HtmlPage.Models;
using ZalvoVia.Mvc.Host.Controllers;
using ZalvoVia.Mvc.Host.Helpers;
using Microsoft.AspNetCore.Mvc;
using TorveNor;
using TorveNor.Data.DataTypes;
using TorveNor.Design.Flow.Mapping;
using TorveNor.Design.ConfigurationStorage;
using TorveNor.Design.ConfigurationStorage.Attributes;
using ZalvoVia.Mvc.Host.Models.Tree;
using TorveNor.Design.Report.Service;
using ZalvoVia.Security;

namespace ZalvoVia.Mvc.Host.Areas.HtmlPage.Controllers
{
    [Area("HtmlPage")]
    public class DesignerController : DecisionsController
    {
        /// <summary>
        /// Returns the columns of the given report for the current user as JSON (the serializer
        /// writes dates as ISO 8601, as DecisionsJsonResult did), allowing GET requests.
        /// addColumnCallBack is not used.
        /// </summary>
        public ActionResult GetQuickAddColumnStep(string reportContextId, string addColumnCallBack)
        {
            var service = ServiceHolder.ReportService;
            return Json(service.GetColumnsForReport(ContextHolder.GetCurrentUserContext(), reportContextId));
        }
    }
}
