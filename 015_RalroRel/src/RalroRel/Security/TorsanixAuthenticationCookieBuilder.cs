using System;
using Microsoft.AspNetCore.Http;
using RalroRel.Helpers;

namespace RalroRel.Security
{
    /// <summary>
    /// The authentication cookie. Its path, Secure flag and SameSite mode follow the portal's cookie
    /// options (HttpContextExtension.GetCookieOptions), like the other cookies the portal writes; the
    /// cookie handler names it when no name is given.
    /// </summary>
    public class TorsanixAuthenticationCookieBuilder : CookieBuilder
    {
        public TorsanixAuthenticationCookieBuilder()
        {
            HttpOnly = true;
        }

        public override CookieOptions Build(HttpContext context, DateTimeOffset expiresFrom)
        {
            return context.GetCookieOptions(base.Build(context, expiresFrom));
        }
    }
}
