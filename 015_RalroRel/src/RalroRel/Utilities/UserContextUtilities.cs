using TorveNor;
using TorveNor.ServiceLayer.Services.Accounts;
using TorveNor.ServiceLayer.Utilities;
using System;
using Microsoft.AspNetCore.Http;
using RalroRel.Helpers;

namespace RalroRel.Utilities
{
    /// <summary>
    /// This class is a UserContext gettings utility that helps locate the correct context based on the auth parameters passed into it.
    /// It handles AuthId, GuestAccount, SessionId, PasswordCreds and JWT tokens.  If none found it gets the ContextHolder's context.
    /// </summary>
    public class UserContextUtilities
    {
        private static readonly Log log = new Log(typeof(UserContextUtilities));

        readonly AccountService accountService;
        readonly IHttpContextAccessor contextAccessor;
        readonly ContextHolder contextHolder;

        public UserContextUtilities(IHttpContextAccessor contextAccessor, AccountService accountService, ContextHolder contextHolder)
        {
            this.contextAccessor = contextAccessor;
            this.accountService = accountService;
            this.contextHolder = contextHolder;
        }

        /// <summary>
        /// Puts the auth parameters through the inner get method
        /// </summary>
        /// <param name="authParams">Auth parameters to use for finding the user</param>
        /// <returns>User Context for the found user</returns>
        public AbstractUserContext GetUserContext(AuthParams authParams)
        {
            return InternalGetUserContext(authParams);
        }

        /// <summary>
        /// Gets the correct user Context based on the authentication scheme that was used to authorize the user
        /// </summary>
        /// <param name="authParams">Auth parameters to get the context with</param>
        /// <returns>Abstract User context for the found user</returns>
        public AbstractUserContext InternalGetUserContext(AuthParams authParams)
        {
            AbstractUserContext testContext = null;

            // First try to auth with authId
            if (!string.IsNullOrEmpty(authParams.AuthId))
            {
                // Exceptions from decoding an AuthId propagate to the caller. They are not caught
                // here, unlike JWT failures.
                testContext = GetUserContextFromAuthId(authParams.AuthId);
            }
            // Try to auth with guest account
            else if (!string.IsNullOrEmpty(authParams.GuestAccount))
            {
                testContext = new GuestUserContext();
            }
            // Try to auth with session ID
            else if (!string.IsNullOrEmpty(authParams.SessionID))
            {
                testContext = new SessionUserContext { SessionValue = authParams.SessionID };
            }
            // Try to auth with username and password
            else if (!string.IsNullOrEmpty(authParams.UserId) && !string.IsNullOrEmpty(authParams.Password))
            {
                testContext = new PasswordCredentialsUserContext { UserID = authParams.UserId, Password = authParams.Password };
            }
            else if (!string.IsNullOrEmpty(authParams.JWTToken))
            {
                try
                {
                    // A JWT that fails to resolve is logged and then treated as absent. The caller
                    // then receives the current holder's context instead of an error.
                    testContext = accountService.GetContextFromJWTToken(authParams.JWTToken);
                }
                catch (Exception ex)
                {
                    log.Error(ex);
                }
            }

            // If we had a real context then register and return it
            if (testContext != null)
            {
                // Only contexts built here are registered. The fallback context from contextHolder
                // is returned without registering it.
                UserContextHolder.Register(testContext);
                return testContext;
            }

            // Return the context in the context holder ( basically the callers context )
            return contextHolder.GetCurrentUserContext();

        }

        /// <summary>
        /// Returns an inferred user context based on the value of an AuthID
        /// </summary>
        /// <param name="authId">The auth ID to get the user context with</param>
        /// <returns>The inferred user context</returns>
        public AbstractUserContext GetUserContextFromAuthId(string authId)
        {
            // Replace the spaces just in case
            authId = authId.Replace(" ", "+");

            // Try and decrypt the authId 
            byte[] userDataBytes = null;
            try
            {
                // The value is tried as hex first. Base64 is attempted only if hex parsing throws.
                userDataBytes = TorveNor.EncryptionHelper.FromHexString(authId);
            }
            catch (Exception)
            {
                try
                {
                    userDataBytes = Convert.FromBase64String(authId);
                }
                catch (Exception e)
                {
                    new Log("Encryption").LogError(null, e);
                }
            }
            if (userDataBytes == null)
                throw new Exception("AuthId is invalid");

            EncryptionHelper encryptionHelper = new EncryptionHelper();
            // The decrypted text must contain at least one '|'. Otherwise userData[1] throws
            // IndexOutOfRangeException.
            // The auth key is made by ElementRegistration.GetAuthKey with DES.
            var userData = encryptionHelper.DefaultDecryptString(userDataBytes, SymetricalCryptographyTypes.DES).Split(new[] { '|' }, 2);

            string user = userData[0].Trim();
            string pass = userData[1].Trim();

            // For this marker user name, the second field is the Windows account name rather than
            // a password.
            if (user == "$$ACTIVEDIRECTORY$$")
            {
                // This is a windows container account
                return new WindowsLoginUserContext { AccountName = pass };
            }
            return new PasswordCredentialsUserContext { UserID = user, Password = pass };
        }
    }
}
