/*
 * Portal branding settings: theme name, slogan, default page title and logo image bytes.
 */
using System.Web;

namespace ZalvoVia.Mvc.Host.Models
{
    public class MvcUserPortalSetupInfo
    {
        public string ThemeName { get; set; }
        public string Slogan { get; set; }
        public string DefaultWebPageTitle { get; set; }
        public byte[] Logo { get; set; }
    }
}
