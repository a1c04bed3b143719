/*
 * Handles a Windows-authenticated request by turning the identity name supplied by the host into
 * an account-service session, and returns the result as a small XML document. Index writes the XML
 * shell and, when a user name is present, asks DoLogin for a session value. DoLogin tries a plain
 * login first; if that throws, it may create the Active Directory account and retry. Both services
 * come in through the constructor and are held in read-only fields.
 */
using TorveNor.ServiceLayer.Services.Accounts;
using TorveNor.ServiceLayer.Services.Accounts.ActiveDirectory;
using TorveNor.ServiceLayer.Utilities;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using System;

namespace RalroRel.Controllers
{
    public class WindowsLoginController : Controller
    {
        private readonly AccountService accountService;
        private readonly ActiveDirectoryServices activeDirectoryService;

        public WindowsLoginController(AccountService accountService, ActiveDirectoryServices activeDirectoryService)
        {
            this.accountService = accountService;
            this.activeDirectoryService = activeDirectoryService;
        }

        public void Index(string returnUrl = null)
        {
            var userName = this.HttpContext.User.Identity.Name;

            // The content type is set before the first write, because response headers can no
            // longer change once the body has started.
            this.HttpContext.Response.ContentType = "text/xml";
            HttpContext.Response.WriteAsync("<?xml version=\"1.0\" encoding=\"ISO-8859-1\"?><decisions>").GetAwaiter().GetResult();
            // With no user name, the response holds only the empty decisions element after the XML
            // declaration.
            if (!string.IsNullOrEmpty(userName))
            {
                // DoLogin returns an empty string on failure, so a failed login still produces an
                // empty sessionid element.
                var sessionid = this.DoLogin(userName);
                HttpContext.Response.WriteAsync("<sessionid>" + sessionid + "</sessionid>").GetAwaiter().GetResult();
            }
            HttpContext.Response.WriteAsync("</decisions>").GetAwaiter().GetResult();
        }

        private string DoLogin(string adUserName)
        {
            WindowsLoginUserContext context = new WindowsLoginUserContext { AccountName = adUserName };

            try
            {
                return this.accountService.LoginUser(context).SessionValue;
            }
            catch (Exception)
            {
                // Auto-creation is tried only when the user's Active Directory server registration
                // exists and has AutoCreateUsersOnInitialLogin enabled. Otherwise, or if anything
                // in this block throws, control falls through to the empty result.
                try
                {
                    var adRegistration = this.activeDirectoryService.GetActiveDirectoryServerRegistationForUser(adUserName);
                    if (adRegistration != null && adRegistration.AutoCreateUsersOnInitialLogin)
                    {
                        this.activeDirectoryService.AddActiveDirectoryAccount(adUserName);
                        // A new context is built for the retry instead of reusing the one from the
                        // failed attempt.
                        context = new WindowsLoginUserContext { AccountName = adUserName };
                        return this.accountService.LoginUser(context).SessionValue;
                    }
                }
                catch (Exception)
                {
                }
            }

            return string.Empty;
        }
    }
}
