/*
 * Resets a user's password on the registered directory server that matches the login name. First
 * it reduces the name to the bare account name that is passed to the server. When no server
 * matches, the method logs a warning and returns false instead of throwing.
 */
using TorveNor;
using TorveNor.Design.Flow;
using TorveNor.ServiceLayer.Services.Accounts.ActiveDirectory;
using System;

namespace ActiveDirectory
{
    public class ADSteps
    {
        private static Log log = new Log("Active Directory");

        /// <summary>
        /// Sets a user's password in Active Directory
        /// </summary>
        /// <param name="userName">Username</param>
        /// <param name="pwd">Password</param>
        /// <returns>True if success</returns>
        [ExcludeMethodOnAutoRegister]
        public bool SetPassword(string userName, string pwd)
        {
            // The server lookup uses the full name as given, before any prefix is removed.
            ActiveDirectoryServerRegistation serverRegistration = new ActiveDirectoryUtilities().GetServerByUserName(userName);
            if (serverRegistration != null)
            {
                string userNameWithoutPrefix = userName;
                if (userName.StartsWith(serverRegistration.DomainName, StringComparison.OrdinalIgnoreCase) || 
                    userName.StartsWith(serverRegistration.DomainLoginPrefix, StringComparison.OrdinalIgnoreCase))
                {
                    userNameWithoutPrefix = userName.Substring(userName.IndexOf(@"\") + 1);
                }
                // This test is case-sensitive, unlike the ordinal-ignore-case prefix tests above.
                if (userName.Contains(serverRegistration.DefaultEmailDomain))
                {
                    // Keeps the text before "@", which is the account name, and replaces any earlier
                    // stripping.
                    userNameWithoutPrefix = userName.Split('@')[0];
                }
                log.Debug("Resetting password for user: {0}", userNameWithoutPrefix);
                // The result of the registration's SetUserPassword is returned unchanged.
                return serverRegistration.SetUserPassword(userNameWithoutPrefix, pwd);
            }
            log.Warn("Trying to do an AD password reset for a user but no matching AD server could be found.");
            return false;
        }
    }
}
