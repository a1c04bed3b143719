/*
 * Serves the profiler chart page and its JSON data for one profile session, loaded each time
 * through the profile session service under the current user context. Index sets the initial time
 * range from the processor samples. GetData returns CPU and grid data for a requested window and
 * stores the widened window in the HTTP session. GetChildResults reads that window back, so
 * GetData must run first in the same session.
 */
using System;
using System.Linq;
using System.Web;
using System.Web.Mvc;
using CpuChartGUI.Models;
using ZalvoVia.Mvc.Host.Helpers;
using TorveNor.Utilities.Profiler;
using ZalvoVia.Mvc.Host.Areas.Profiler.Models;
using ZalvoVia.Security;

namespace ZalvoVia.Mvc.Host.Areas.Profiler.Controllers
{
    public class ProfileController : Controller
    {
        public ActionResult Index()
        {
            var profileSesionId = Request["profileSessionID"];
            var service = ServiceHolder.ProfileSessionService;
            var session = service.GetProfileSessionData(ContextHolder.GetCurrentUserContext(), profileSesionId);
            // The range spans the earliest to the latest processor sample's When; each value
            // becomes a DateTimeOffset by formatting it as text and parsing that text.
            var maxDate = session.Processor.Max(a => a.When);
            var minDate = session.Processor.Min(a => a.When);
            DateTimeOffset start = DateTimeOffset.Parse(minDate.ToString());
            DateTimeOffset end = DateTimeOffset.Parse(maxDate.ToString());
            DateTimeOffset bstart = DateTimeOffset.Parse(minDate.ToString());
            DateTimeOffset bend = DateTimeOffset.Parse(maxDate.ToString());
            // start and bstart, and end and bstart's partner bend, receive identical values and
            // reach the view as JavaScript date values.
            ViewBag.start = start.ToJsDateTime();
            ViewBag.end = end.ToJsDateTime();
            ViewBag.bstart = bstart.ToJsDateTime();
            ViewBag.bend = bend.ToJsDateTime();
            ViewBag.ProfileSesionID = profileSesionId;
            ViewBag.Title = $"{session.Name}";
            return View();
        }

        public JsonResult GetData(string startdate, string enddate, string profileSessionID)
        {
            // Dates given without an offset are read as UTC.
            var startTime = DateTimeOffset.Parse(startdate, null, System.Globalization.DateTimeStyles.AssumeUniversal);
            var end = DateTimeOffset.Parse(enddate, null, System.Globalization.DateTimeStyles.AssumeUniversal);
            var service = ServiceHolder.ProfileSessionService;
            var session = service.GetProfileSessionData(ContextHolder.GetCurrentUserContext(), profileSessionID);
            var profilehelper =new ProcessorChartHelper(session);
            dynamic model = new ProcessorModel();
            // Widens the window by ten seconds on each side, so 12:00:00 to 12:05:00 becomes
            // 11:59:50 to 12:05:10.
            startTime = startTime.Subtract(TimeSpan.FromSeconds(10));
            end = end.AddSeconds(10);
            // Add overwrites an existing key, so the latest GetData call sets the window that
            // GetChildResults uses.
            Session.Add("start",startTime);
            Session.Add("end",end);
            // The helper returns JSON text. Deserializing it first lets Json emit nested data
            // rather than a quoted string.
            model.CpuData = new System.Web.Script.Serialization.JavaScriptSerializer().Deserialize(profilehelper.GetCpuValuesAsJson(startTime,end), typeof(object));
            model.GridData = new System.Web.Script.Serialization.JavaScriptSerializer().Deserialize(profilehelper.GetParentResults(startTime,end), typeof(object));
            model.Min = startTime.ToString("o");
            model.Max = end.ToString("o");
            model.DisplayFormat = ProcessorChartHelper.DateTimeDisplayFormat(startTime, end);
            return Json(model, JsonRequestBehavior.AllowGet);
        }

        public JsonResult GetChildResults(string parentId, string profileSessionID)
        {
            var service = ServiceHolder.ProfileSessionService;
            var session = service.GetProfileSessionData(ContextHolder.GetCurrentUserContext(), profileSessionID);
            var profilehelper = new ProcessorChartHelper(session);
            // Without an earlier GetData call in this session the entry is null, and the unboxing
            // cast throws NullReferenceException.
            var start =(DateTimeOffset) Session["start"];
            var end = (DateTimeOffset)Session["end"];
            string child = profilehelper.GetChildResults(parentId, start, end);
            var result = new System.Web.Script.Serialization.JavaScriptSerializer().Deserialize(child, typeof(object));
            return Json(result, JsonRequestBehavior.AllowGet);
        }
    }
}
