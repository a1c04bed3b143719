using System;
using Microsoft.AspNetCore.Http;
using RalroRel.Helpers;

namespace RalroRel.Security
{
    /// <summary>
    /// The antiforgery cookie, named "{ApplicationName}.AFKey" (the name that the logout keeps when it
    /// clears the cookies). Its path, Secure flag and SameSite mode follow the portal's cookie options
    /// (HttpContextExtension.GetCookieOptions). It is essential: forms cannot be posted without it.
    /// </summary>
    public class TorsanixAntiforgeryCookieBuilder : CookieBuilder
    {
        public TorsanixAntiforgeryCookieBuilder()
        {
            Name = TorveNor.ServiceLayer.Settings.GetSettings().ApplicationName + ".AFKey";
            HttpOnly = true;
            IsEssential = true;
        }

        public override CookieOptions Build(HttpContext context, DateTimeOffset expiresFrom)
        {
            return context.GetCookieOptions(base.Build(context, expiresFrom));
        }
    }
}
