/*
 * Renders a report view component by building a RunReportModel from the requested report, folder
 * and size, then handing it to the _DisplayReport partial. Each invocation generates fresh GUIDs,
 * so two reports on one page get distinct component ids.
 */
using ZalvoVia.Mvc.Host.Models;
using TorveNor.Design.Report.Service.Comunication;
using TorveNor.ServiceLayer.Utilities;
using RalroRel;
using RalroRel.Helpers;
using RalroRel.Utilities;
using Microsoft.AspNetCore.Mvc;
using System;
using Microsoft.AspNetCore.Http;
using TorveNor.Design.Report;
using System.Web;

namespace JalroTia.ViewComponents
{
    public class DisplayReportViewComponent : ViewComponent
    {
        private readonly ContextHolder contextHolder;
        private readonly DeviceUtilities deviceUtilities;
        public DisplayReportViewComponent(ContextHolder contextHolder, DeviceUtilities deviceUtilities)
        {
            this.contextHolder = contextHolder;
            this.deviceUtilities = deviceUtilities;
        }

        /// <summary>
        /// Height and width default to 750 and 1400 and are passed both to the model's constructor
        /// and to its Height and Width properties.
        /// </summary>
        public IViewComponentResult Invoke(string reportID, string folderID, string navigationBehaviour , double height=750, double width = 1400)
        {
            // Any non-empty navigationBehaviour, whatever its value, sets IsOpenInDialog to true;
            // null or "" sets it to false.
            RunReportModel displayReport = new RunReportModel(width, height)
            {
                DefaultFolderId = folderID,
                FolderId = folderID,
                DefaultReportId = reportID,
                ComponentId = Guid.NewGuid().ToString(),
                IsOpenInDialog = string.IsNullOrEmpty(navigationBehaviour) ? false : true,
                Height = height,
                Width = width
            };
            // This GUID is generated separately from the model's ComponentId, so the two ids
            // differ.
            ViewBag.ComponentID = Guid.NewGuid();
            ViewBag.IsDrill = false;
            // The partial's path goes through Helpers.GetView with the device utilities before the
            // view is resolved.
            return View(RalroRel.Helpers.Helpers.GetView(this.deviceUtilities, "~/Areas/HtmlPage/Views/Page/_DisplayReport.cshtml"), displayReport);
        }
    }
}
