/*
 * Registers the HtmlPage area's routes. Both use HtmlPage/{controller}/{action}/{id} with Index
 * and an optional id as defaults, and they differ only in the default controller, Page or Form.
 */
using System.Web.Mvc;

namespace ZalvoVia.Mvc.Host.Areas.HtmlPage
{
    public class HtmlPageAreaRegistration : AreaRegistration 
    {
        public override string AreaName 
        {
            get 
            {
                return "HtmlPage";
            }
        }

        public override void RegisterArea(AreaRegistrationContext context) 
        {
            // Routes are tried in the order they are registered, so a URL that fits this pattern
            // is matched here before the Form route is considered.
            context.MapRoute(
                "Page Controller Route",
                "HtmlPage/{controller}/{action}/{id}",
                new {controller = "Page", action = "Index", id = UrlParameter.Optional }
            );

            context.MapRoute(
                "Form Controller Route",
                "HtmlPage/{controller}/{action}/{id}",
                new { controller = "Form", action = "Index", id = UrlParameter.Optional }
            );
        }
    }
}
