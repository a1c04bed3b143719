/*
 * Holds three strings and three flags for an error view, with no logic; the flags default to false
 * and the strings to null until a caller sets them.
 */
using ZalvoVia.Mvc.Host.Models;
using ZalvoVia.Security;
using TorveNor;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Services.ConfigurationStorage;

namespace ZalvoVia.Mvc.Host.Areas.HtmlPage.Models
{
    public class ErrorModel
    {
        public string ErrorMessage { get; set; }
        public string ErrorStackTrace { get; set; }
        public bool IsServiceAvailable { get; set; }
        public string CompanyName { get; set; }
        public bool ShowLogoutButton { get; set; }
        public bool ShowDetails { get; set; }

    }
}
