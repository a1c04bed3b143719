/*
 * Registers the Profiler MVC area with its single route; a bare "Profiler" URL goes to the Profile
 * controller's Index action with no id.
 */
using System.Web.Mvc;

namespace ZalvoVia.Mvc.Host.Areas.Profiler
{
    public class ProfilerAreaRegistration : AreaRegistration 
    {
        public override string AreaName 
        {
            get 
            {
                return "Profiler";
            }
        }

        public override void RegisterArea(AreaRegistrationContext context) 
        {
            context.MapRoute(
                "Profiler_default",
                "Profiler/{controller}/{action}/{id}",
                new { controller = "Profile", action = "Index", id = UrlParameter.Optional }
            );
        }
    }
}
