/*
 * Renders the mobile run-action view for an action details model, recording in ViewBag whether the
 * request comes from a mobile or mobile-tablet device.
 */
using RalroRel.Helpers;
using RalroRel.Areas.HtmlPage.Controllers;
using ZalvoVia.Mvc.Host.Areas.HtmlPage.Models;
using TorveNor;
using TorveNor.Design.Flow.Mapping;
using TorveNor.Design.Flow.Service.Execution;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Services.ContextData;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Utilities;
using Microsoft.AspNetCore.Mvc;
using System;
using RalroRel.Utilities;
using RalroRel.Models;
using System.Web;

namespace RalroRel.ViewComponents
{
    public class RunMobileActionViewComponent : ViewComponent
    {
        private readonly AbstractUserContext userContext;
        private readonly DeviceUtilities deviceUtilities;

        public RunMobileActionViewComponent(ContextHolder contextHolder, DeviceUtilities deviceUtilities)
        {
            this.userContext = contextHolder.GetCurrentUserContext();
            this.deviceUtilities = deviceUtilities;
        }

        public IViewComponentResult Invoke(ActionDetailsModel actionDetailsModel)
        {
            ViewBag.IsMobileRequest = deviceUtilities.IsMobileOrMobileTablet();
            // A null title becomes an empty string, and an encoded title such as "Run%20Report" is
            // decoded to "Run Report" before the view sees it; the model is changed in place.
            actionDetailsModel.Title = HttpUtility.UrlDecode(actionDetailsModel.Title ?? string.Empty);
            return View("~/Views/Action/RunActionMobile.cshtml", actionDetailsModel);
        }

    }
}
