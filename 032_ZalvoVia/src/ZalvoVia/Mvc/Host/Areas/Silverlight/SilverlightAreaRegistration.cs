/*
 * Registers the Silverlight MVC area with one route, so URLs under Silverlight/ are sent to that
 * area's controllers.
 */
using System.Web.Mvc;

namespace ZalvoVia.MVC.Host.Areas.Silverlight
{
    public class SilverlightAreaRegistration : AreaRegistration 
    {
        public override string AreaName 
        {
            get 
            {
                return "Silverlight";
            }
        }

        public override void RegisterArea(AreaRegistrationContext context) 
        {
            // Controller and action have defaults and id is optional, so a bare Silverlight/ URL
            // runs SilverlightArea's Initialize action.
            context.MapRoute(
                "Silverlight_default",
                "Silverlight/{controller}/{action}/{id}",
                new { controller = "SilverlightArea", action = "Initialize", id = UrlParameter.Optional }
            );
        }
    }
}
