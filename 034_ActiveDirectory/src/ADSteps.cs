/*
 * Resets a user's password through the server registration that the platform's account utilities
 * match to the user name, after the name has been cut down to the bare account name. When no
 * server matches, it logs a warning and returns false.
 */
using TorveNor.Design.Flow;
using TorveNor.ServiceLayer.Services.Accounts.ActiveDirectory;
using System;

namespace ActiveDirectory
{
    public class ADSteps
    {
        private static TorveNor.Log log = new TorveNor.Log("Active Directory");

        [ExcludeMethodOnAutoRegister]
        public bool SetPassword(string userName, string pwd)
        {
            ActiveDirectoryUtilities utilities = new ActiveDirectoryUtilities();
            ActiveDirectoryServerRegistation server = utilities.GetServerByUserName(userName);
            if (server != null)
            {
                string afterDomainPrefix = userName;
                if (userName.StartsWith(server.DomainName, StringComparison.OrdinalIgnoreCase) ||
                    userName.StartsWith(server.DomainLoginPrefix, StringComparison.OrdinalIgnoreCase))
                {
                    afterDomainPrefix = userName.Substring(userName.IndexOf("\\") + 1);
                }

                if (userName.Contains(server.DefaultEmailDomain))
                {
                    afterDomainPrefix = userName.Split('@')[0];
                }

                log.Debug("Resetting password for user: {0}", afterDomainPrefix);
                bool ret = server.SetUserPassword(afterDomainPrefix, pwd);
                return ret;
            }

            log.Warn("Trying to do an AD password reset for a user but no matching AD server could be found.");
            return false;
        }

    }
}
