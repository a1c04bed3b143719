using System;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Session;
using RalroRel.Helpers;

namespace RalroRel.Security
{
    /// <summary>
    /// The session cookie, under the default session cookie name. Its path, Secure flag and SameSite
    /// mode follow the portal's cookie options (HttpContextExtension.GetCookieOptions).
    /// </summary>
    public class TorsanixSessionCookieBuilder : CookieBuilder
    {
        public TorsanixSessionCookieBuilder()
        {
            Name = SessionDefaults.CookieName;
            HttpOnly = true;
            IsEssential = true;
        }

        public override CookieOptions Build(HttpContext context, DateTimeOffset expiresFrom)
        {
            return context.GetCookieOptions(base.Build(context, expiresFrom));
        }
    }
}
