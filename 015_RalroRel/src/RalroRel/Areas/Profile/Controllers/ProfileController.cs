/*
 * Serves an authorized page for one profiling session and its JSON data. Index loads the session
 * named by the profileSessionID query value, takes the earliest and latest processor sample times
 * and passes them to the view as JavaScript-style date values. GetData widens the requested range
 * by ten seconds on each side, saves the widened bounds in the HTTP session and returns CPU chart
 * and grid data from ProcessorChartHelper. GetChildResults reads those saved bounds back, so it
 * depends on GetData having run earlier in the same session.
 */
using System;
using System.Globalization;
using RalroRel.Areas.Profile.Models;
using Microsoft.AspNetCore.Mvc;
using TorveNor.Utilities.Profiler.Control;
using System.Linq;
using TorveNor.ServiceLayer.Utilities;
using RalroRel.Helpers;
using Newtonsoft.Json;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Http;

namespace RalroRel.Areas.Profile.Controllers
{
    [Authorize]
    public class ProfileController : Controller
    {
        private readonly ContextHolder contextHolder;
        private readonly AbstractUserContext userContext;
        private readonly ProfileSessionService profileSessionService;

        public ProfileController(ContextHolder contextHolder, ProfileSessionService profileSessionService)
        {
            this.contextHolder = contextHolder;
            this.profileSessionService = profileSessionService;
            
            // The user context is captured once per controller instance and used for every session
            // lookup; a null contextHolder leaves it null.
            this.userContext = contextHolder?.GetCurrentUserContext();
        }
        public IActionResult Index()
        {
            // A missing query value casts to null and is passed on as is.
            string profileSessionID = (string)Request.Query["profileSessionID"];
            var profileSession = profileSessionService.GetProfileSessionData(this.userContext, profileSessionID);
                                
            // Max and Min throw on an empty sequence, so a session with no processor samples
            // is reported as not found by this page.
            if (profileSession.Processor == null || !profileSession.Processor.Any())
            {
                return NotFound();
            }
            DateTime end = profileSession.Processor.Max((a) => a.When);
            DateTime start = profileSession.Processor.Min((a) => a.When);
            // Each time is round-tripped through its default string form; Parse uses the current
            // culture and gives a string without an offset the local offset. The b-prefixed pair
            // holds the same values as s and e.
            DateTimeOffset s = DateTimeOffset.Parse(start.ToString());
            DateTimeOffset e = DateTimeOffset.Parse(end.ToString());
            DateTimeOffset bs = DateTimeOffset.Parse(start.ToString());
            DateTimeOffset be = DateTimeOffset.Parse(end.ToString());


            ViewBag.start = s.ToJsDateTime();
            ViewBag.end = e.ToJsDateTime();
            ViewBag.bstart = bs.ToJsDateTime();
            ViewBag.bend = be.ToJsDateTime();
            ViewBag.ProfileSesionID = profileSessionID;
            ViewBag.Title = $"{profileSession.Name}";
            return View();
        }

        public JsonResult GetData(string startdate, string enddate, string profileSessionID)
        {
            // AssumeLocal gives input strings that carry no offset the server's local offset.
            DateTimeOffset start = DateTimeOffset.Parse(startdate, null, DateTimeStyles.AssumeLocal);
            DateTimeOffset end = DateTimeOffset.Parse(enddate, null, DateTimeStyles.AssumeLocal);

            ProcessorChartHelper hp = new ProcessorChartHelper(this.profileSessionService.GetProfileSessionData(this.userContext, profileSessionID));
            dynamic data = new ProcessorModel();
            // Example: a 12:00:00 to 12:05:00 request becomes 11:59:50 to 12:05:10, and these
            // widened bounds are what the session stores and what Min and Max report.
            start = start.Subtract(TimeSpan.FromSeconds(10));
            end = end.AddSeconds(10);
            // The bounds are stored with the default ToString and parsed back in GetChildResults,
            // so both sides rely on the same culture.
            HttpContext.Session.SetString("start", start.ToString());
            HttpContext.Session.SetString("end", end.ToString());
            // The helper returns JSON text; deserializing it first lets Json emit it as nested
            // data instead of one escaped string.
            data.CpuData = JsonConvert.DeserializeObject(hp.GetCpuValuesAsJson(start, end));
            data.GridData = JsonConvert.DeserializeObject(hp.GetParentResults(start, end));

            data.Min = start.ToString("o");
            data.Max = end.ToString("o");
            data.DisplayFormat = ProcessorChartHelper.DateTimeDisplayFormat(start, end);

            return Json(data);
        }

        public JsonResult GetChildResults(string parentId, string profileSessionID)
        {
            ProcessorChartHelper hp = new ProcessorChartHelper(this.profileSessionService.GetProfileSessionData(this.userContext, profileSessionID));

            // Parse throws on null, so this fails when the session has no saved bounds, for
            // example if GetData was never called.
            DateTimeOffset start = DateTimeOffset.Parse(HttpContext.Session.GetString("start"), null, System.Globalization.DateTimeStyles.AssumeLocal);
            DateTimeOffset end = DateTimeOffset.Parse(HttpContext.Session.GetString("end"), null, System.Globalization.DateTimeStyles.AssumeLocal);

            var data = JsonConvert.DeserializeObject(hp.GetChildResults(parentId,start,end));
            return Json(data);
           
        }

    }
}
