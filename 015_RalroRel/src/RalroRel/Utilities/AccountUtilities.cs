using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Services.Accounts;
using TorveNor.ServiceLayer.Utilities;
using Microsoft.AspNetCore.Http;
using System;
using System.Security.Claims;
using RalroRel.Security;
using Microsoft.AspNetCore.Authentication.Cookies;
using Microsoft.AspNetCore.Routing;
using Microsoft.AspNetCore.Http.Extensions;
using RalroRel.Helpers;
using Microsoft.AspNetCore.Authentication;
using Newtonsoft.Json;
using System.Threading.Tasks;
using TorveNor;

namespace RalroRel.Utilities
{
    public class AccountUtilities
    {
        private readonly AccountService accountService;
        private readonly IHttpContextAccessor httpContextAccesssor;

        public AccountUtilities(AccountService accountService, IHttpContextAccessor httpContextAccesssor)
        {
            this.accountService = accountService;
            this.httpContextAccesssor = httpContextAccesssor;
        }

        public SessionUserContext GetSessionForUserContext(AbstractUserContext userContext, Boolean signOutIfAccountMissing = true)
        {
            try
            {
                var session = userContext as SessionUserContext;
                if (userContext is GuestUserContext || userContext is PasswordCredentialsUserContext || userContext is ImpersonateUserContext)
                {
                    session = accountService.LoginUserWithIP(userContext, UserContextHolder.GetRemoteIPAddress(httpContextAccesssor.HttpContext));
                }
                return session;
            }
            catch (Exception)
            {
                if (signOutIfAccountMissing)
                {
                    httpContextAccesssor.HttpContext.SignOutAsync();
                    // Redirect to login page
                    httpContextAccesssor.HttpContext.Response.Redirect(httpContextAccesssor.HttpContext.Request.GetVirtualPath() + "/Account/Login");
                }
                else
                {
                    throw;
                }
            }
            return null;
        }

        public SessionUserContext CheckAndGetAuthenticationKey(AbstractUserContext userContext)
        {
            try
            {
                accountService.CheckUserContext(userContext);
                return GetSessionForUserContext(userContext, true);
            }
            catch (Exception)
            {
                return null;
            }
        }

        public AbstractUserContext GetUserContextFromAuthId(string authId)
        {
            authId = authId.Replace(" ", "+");
            byte[] data = null;
            string username, password;
            try
            {
                data = EncryptionHelper.FromHexString(authId);
            }
            catch (Exception)
            {
                //let's try base 64
                try
                {
                    data = System.Convert.FromBase64String(authId);
                }
                catch (Exception e)
                {
                    new Log("Encryption").LogError(null, e);
                }

            }
            if (data == null)
            {
                throw new Exception("AuthId is invalid");
            }
            // The auth key is made by ElementRegistration.GetAuthKey: "user|password", DES, probabilistic.
            string[] split = new EncryptionHelper(EncryptionScheme.Probabilistic).DefaultDecryptString(data, SymetricalCryptographyTypes.DES).Split(new[] { '|' }, 2);

            username = split[0].Trim();
            password = split[1].Trim();
            if (username == "$$ACTIVEDIRECTORY$$")
            {
                return new WindowsLoginUserContext
                {
                    AccountName = password
                };
            }
            else
            {
                return new PasswordCredentialsUserContext
                {
                    UserID = username,
                    Password = password
                };
            }
        }

        public async Task SignIn(
            AbstractUserContext userContext, 
            Account user, 
            Boolean isPersistence, 
            string userContextTypeName)
        {
            var claims = new System.Collections.Generic.List<Claim>()
            {
                new Claim(ClaimTypes.Name, user.EmailAddress),
                new Claim("EntityName", user.EntityName),
                new Claim("SessionId", userContext.SessionId),
                new Claim("UserContextTypeName", userContextTypeName),
                new Claim("AccountId", user.AccountID),
            };

            if (userContext is ImpersonateUserContext)
            {
                var json = JsonConvert.SerializeObject(userContext);
                claims.Add(new Claim("IMPERSONATION_CONTEXT", json));
            }

            var identity = new DecisionsIdentity(claims, CookieAuthenticationDefaults.AuthenticationScheme, userContext, true);

            AuthenticationProperties authProperties = new AuthenticationProperties
            {
                AllowRefresh = false,
                IsPersistent = isPersistence,
            };

            DecisionsPrincipal principle = new DecisionsPrincipal(identity);
            await httpContextAccesssor.HttpContext.SignOutAsync(CookieAuthenticationDefaults.AuthenticationScheme);
            await httpContextAccesssor.HttpContext.SignInAsync(
                CookieAuthenticationDefaults.AuthenticationScheme,
                principle,
                authProperties);
            httpContextAccesssor.HttpContext.User = principle;
        }
    }
}
