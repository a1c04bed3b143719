using System;
using Microsoft.AspNetCore.Http;
using RalroRel.Helpers;

namespace RalroRel.Security
{
    /// <summary>
    /// The antiforgery cookie. Its path, Secure flag and SameSite mode follow the portal's cookie
    /// options (HttpContextExtension.GetCookieOptions); the antiforgery setup names it when no name is
    /// given. It is essential: forms cannot be posted without it.
    /// </summary>
    public class TorsanixAntiforgeryCookieBuilder : CookieBuilder
    {
        public TorsanixAntiforgeryCookieBuilder()
        {
            HttpOnly = true;
            IsEssential = true;
        }

        public override CookieOptions Build(HttpContext context, DateTimeOffset expiresFrom)
        {
            return context.GetCookieOptions(base.Build(context, expiresFrom));
        }
    }
}
