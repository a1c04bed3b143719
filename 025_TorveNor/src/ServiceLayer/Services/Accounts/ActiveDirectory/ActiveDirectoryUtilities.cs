using System.Collections.Generic;
using System.Linq;

namespace TorveNor.ServiceLayer.Services.Accounts.ActiveDirectory
{
    public class ActiveDirectoryUtilities
    {
        /// <summary>
        /// The registered Active Directory server that a login name (DOMAIN\user, user@domain or a
        /// bare name) belongs to; null when none matches.
        /// </summary>
        public ActiveDirectoryServerRegistation GetServerByUserName(string userName)
        {
            return ActiveDirectoryServices.Instance.GetActiveDirectoryServerRegistationForUser(userName);
        }

        /// <summary>
        /// Filters and returns the list of usersIdentifiersFromAccounts who don't exist in any of the specified OUs in the serverReg
        /// </summary>
        /// <param name="serverReg">Active Directory Server Registration containing the OU filters</param>
        /// <param name="userIdentifiersFromAccounts">User account names from the Accounts sync table, these will be looked up inside AD and removed from outcome array 
        /// if they already exist</param>
        /// <returns></returns>
        public static string[] GetListOfUsersMissingFromOUs(PortableActiveDirectoryServerRegistation serverReg, string[] userIdentifiersFromAccounts)
        {
            LogConstants.LDAP.Warn("After sync, checking {0} accounts against removal", userIdentifiersFromAccounts.Length);
            
            List<string> existingAccountNames = new List<string>();

            // The offset strips the "PREFIX\" part of a login. For prefix "CORP" it is 5, so
            // "CORP\jdoe" becomes "jdoe". Items no longer than the offset are looked up unchanged.
            int offset = 0;
            if (serverReg.DomainLoginPrefix != null && serverReg.DomainLoginPrefix.Length > 0)
            {
                offset = serverReg.DomainLoginPrefix.Length + 1;
            }

            // existingAccountNames is empty at this point, so the loop checks every distinct
            // non-empty identifier.
            foreach (string item in userIdentifiersFromAccounts.Except(existingAccountNames))
            {
                if (!string.IsNullOrEmpty(item))
                {
                    // Using sam account name incase the login is not including the 'domain\'
                    ActiveDirectoryMember member = ActiveDirectoryQueryUtility.GetUserDetail(serverReg, item.Length > offset && item.StartsWith(serverReg.DomainLoginPrefix + "\\", System.StringComparison.OrdinalIgnoreCase) ? item.Substring(offset) : item);
                    if (member != null)
                    {
                        existingAccountNames.Add(item);
                    }
                }
            }

            // Except removes duplicates too, so each missing account appears once. Null and empty
            // identifiers are never looked up and so always end up in the result.
            var result = userIdentifiersFromAccounts.Except(existingAccountNames).ToArray();
            LogConstants.LDAP.Warn("After sync, removing {0} accounts", result.Length);
            return result.ToArray();
        }
    }
}
