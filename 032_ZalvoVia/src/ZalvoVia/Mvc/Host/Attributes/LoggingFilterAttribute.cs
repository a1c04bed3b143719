using TorveNor;
using System;
using System.Diagnostics;
using System.Linq;
using System.Text;
using System.Web.Mvc;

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
                var controllerContext = (ControllerContext)filterContext;
                controllerContext.HttpContext.Items.Add(StopwatchKey, timer);

                var builder = new StringBuilder();
                builder.Append(string.Format("Executing controller {0}, action {1}", filterContext.ActionDescriptor.ControllerDescriptor.ControllerName, filterContext.ActionDescriptor.ActionName));

                log.LogDebug(null, builder.ToString());
            }
        }

        public override void OnActionExecuted(ActionExecutedContext filterContext)
        {
            if (log.IsDebugEnabled)
            {
                var controllerContext = (ControllerContext)filterContext;
                if (controllerContext.HttpContext.Items[StopwatchKey] != null)
                {
                    var timer = (Stopwatch)controllerContext.HttpContext.Items[StopwatchKey];
                    timer.Stop();
                    TimeSpan timeSpan = timer.Elapsed;

                    var builder = new StringBuilder();
                    builder.Append(string.Format("Finished executing controller {0}, action {1} - [END] : {2}s", filterContext.ActionDescriptor.ControllerDescriptor.ControllerName, filterContext.ActionDescriptor.ActionName, Math.Round(timeSpan.TotalSeconds, 4)));
                    log.LogDebug(null, builder.ToString());
                    controllerContext.HttpContext.Items.Remove(StopwatchKey);

                }
            }
        }
    }
}
