/*
 * User workflow steps. Lookups build a searcher from the connection settings and delegate to
 * ActiveDirectoryUserMethods, and creation goes through a PrincipalContext and a UserPrincipal.
 * The overloads that take plain credentials only wrap them in ADStepSettings.
 */
using TorveNor;
using TorveNor.Design.Flow;
using System.DirectoryServices;
using System.DirectoryServices.AccountManagement;

namespace ActiveDirectory
{
    [AutoRegisterMethodsOnClass(true, "Integration/Active Directory/Users", RegisterForAgents = true)]
    public class ActiveDirectoryUserSteps
    {
        private static Log log = new Log("Active Directory");

        [ExcludeMethodOnAutoRegister]
        public static ADUser[] FindUserByProperty(string serverIp, string userName, string pwd, string propertyName, string propertyValue)
        {
            return FindUserByProperty(new ADStepSettings(serverIp, userName, pwd), propertyName, propertyValue);
        }

        /// <summary>
        /// PropertyName is placed into the LDAP filter unescaped, while PropertyValue is escaped,
        /// so a value containing parentheses still forms a valid filter.
        /// </summary>
        public static ADUser[] FindUserByProperty(ADStepSettings ConnectionSettings, string PropertyName, string PropertyValue)
        {
            DirectorySearcher searcher = ActiveDirectoryMethods.GetSearcher(ConnectionSettings);
            return ActiveDirectoryUserMethods.SearchUsersByProperty(searcher, PropertyName, PropertyValue);
        }

        /// <summary>
        /// Returns the first match, or null when there is none; when several accounts match, the
        /// rest are dropped.
        /// </summary>
        public static ADUser FindUserBySAMAccountName(ADStepSettings ConnectionSettings, string SAMAccountName)
        {
            DirectorySearcher searcher = ActiveDirectoryMethods.GetSearcher(ConnectionSettings);
            var result = ActiveDirectoryUserMethods.SearchUsersByProperty(searcher, "samAccountName", SAMAccountName);
            if (result == null || result.Length == 0)
                return null;
            return result[0];
        }

        [ExcludeMethodOnAutoRegister]
        public static void CreateUser(string serverIpOrDomain, string optionalContainer, string userName, string pwd, ADUser newUser)
        {
            CreateUser(new ADStepSettings(serverIpOrDomain, userName, pwd), optionalContainer, newUser);
        }

        /// <summary>
        /// Copies name, account name, email, description and telephone from newUser, enables the
        /// account and saves it under optionalContainer. Other ADUser fields, such as DisplayName,
        /// are not carried over.
        /// </summary>
        public static void CreateUser(
            ADStepSettings ConnectionSettings,
            string optionalContainer,
            ADUser newUser)
        {
            PrincipalContext context = new PrincipalContext(ContextType.Domain,
                ConnectionSettings.ServerIPorName,
                optionalContainer,
                ConnectionSettings.User,
                ConnectionSettings.Password);
            UserPrincipal user = new UserPrincipal(context);
            user.Name = newUser.Name;
            user.SamAccountName = newUser.SAMAccountName;
            user.EmailAddress = newUser.Email;
            user.Description = newUser.Description;
            user.Enabled = true;
            user.VoiceTelephoneNumber = newUser.TelephoneNumber;
            user.Save();
        }
    }
}
