/*
 * Times controller actions at debug level. When debug logging is on, the executing hook starts a
 * Stopwatch, stores it in HttpContext.Items under a fixed key and logs the controller and action
 * names. The executed hook then stops it, logs the elapsed seconds and removes the key.
 */
using TorveNor;
using System;
using System.Diagnostics;
using System.Linq;
using System.Text;
using Microsoft.AspNetCore.Mvc.Controllers;
using Microsoft.AspNetCore.Mvc.Filters;

namespace ZalvoVia.Mvc.Host.Attributes
{
    public class LoggingFilterAttribute : ActionFilterAttribute
    {
        private static Log log = new Log("MVC Application");
        private const string StopwatchKey = "DebugLoggingStopWatch";

        public override void OnActionExecuting(ActionExecutingContext filterContext)
        {
            if (log.IsDebugEnabled)
            {
                var timer = Stopwatch.StartNew();
                var controllerContext = filterContext;
                // Items.Add throws if the key is already present, so the key must be removed
                // before the same request can start another timer.
                controllerContext.HttpContext.Items.Add(StopwatchKey, timer);

                var builder = new StringBuilder();
                // The cast expects a controller action; any other descriptor type throws
                // InvalidCastException.
                builder.Append(string.Format("Executing controller {0}, action {1}", ((ControllerActionDescriptor)filterContext.ActionDescriptor).ControllerName, ((ControllerActionDescriptor)filterContext.ActionDescriptor).ActionName));

                log.LogDebug(null, builder.ToString());
            }
        }

        public override void OnActionExecuted(ActionExecutedContext filterContext)
        {
            if (log.IsDebugEnabled)
            {
                var controllerContext = filterContext;
                // No stopwatch is found if debug logging was off when the action started, and then
                // nothing is logged.
                if (controllerContext.HttpContext.Items[StopwatchKey] != null)
                {
                    var timer = (Stopwatch)controllerContext.HttpContext.Items[StopwatchKey];
                    timer.Stop();
                    TimeSpan timeSpan = timer.Elapsed;

                    var builder = new StringBuilder();
                    // Seconds are rounded to four places, so 1.234567 gives 1.2346.
                    builder.Append(string.Format("Finished executing controller {0}, action {1} - [END] : {2}s", ((ControllerActionDescriptor)filterContext.ActionDescriptor).ControllerName, ((ControllerActionDescriptor)filterContext.ActionDescriptor).ActionName, Math.Round(timeSpan.TotalSeconds, 4)));
                    log.LogDebug(null, builder.ToString());
                    controllerContext.HttpContext.Items.Remove(StopwatchKey);

                }
            }
        }
    }
}
