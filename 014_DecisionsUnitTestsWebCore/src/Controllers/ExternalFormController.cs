/*
 * Serves a test form page. The GET action copies its query values into an ExternalFormTestModel
 * and renders the view. The POST action receives that model back with the chosen command. It then
 * redirects to the callback URL with the tracking IDs and the outcome appended.
 */
using System.Net;
using Decisions.UnitTests.Web.Core.Models;
using TorveNor;
using TorveNor.Core;
using Microsoft.AspNetCore.Mvc;



namespace Decisions.UnitTests.Web.Core.Controllers
{
    public class ExternalFormController : Controller, IModuleWebContent
    {
        public ActionResult ExternalFormTestPage(string message, string title, string stepTrackingId, string flowTrackingId, string callBackURL)
        {
            var model = new ExternalFormTestModel(); 
            model.Message = message;
            model.Title = title;
            model.StepTrackingId = stepTrackingId;
            model.FlowTrackingId = flowTrackingId;
            model.CallBackUrl = callBackURL;
            
            return View("~/Views/ExternalForm/ExternalFormTestPage.cshtml", model);
        }

        [HttpPost]
        public ActionResult ExternalFormTestPage(ExternalFormTestModel model, string command)
        {
            if (model == null)
                return null;
            // Parameters are joined with '&', so CallBackUrl must already contain a query string.
            // The URL is used unencoded, while the IDs and command are URL-encoded; a missing
            // command gives OutcomePath= with no value.
            var url =  model.CallBackUrl +  "&FlowTrackingId=" + WebUtility.UrlEncode(model.FlowTrackingId) + "&StepTrackingId=" +  WebUtility.UrlEncode(model.StepTrackingId) + "&OutcomePath=" + WebUtility.UrlEncode(command);
            return Redirect(url);
        }
    }
}
