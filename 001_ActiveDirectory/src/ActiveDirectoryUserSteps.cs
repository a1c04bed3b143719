/*
 * User lookup, listing and creation steps registered under the Active Directory users category;
 * the raw-credential overloads are excluded from registration and only build ADStepSettings.
 * Searches go through ActiveDirectoryMethods.GetSearcher and the helpers in
 * ActiveDirectoryUserMethods, while creating a user uses the account management API.
 */
using ActiveDirectory;
using TorveNor;
using TorveNor.Design.Flow;
using System.DirectoryServices;
using System.DirectoryServices.AccountManagement;
using System.Text.Json;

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

        public static ADUser[] FindUserByProperty(ADStepSettings ConnectionSettings, string PropertyName, string PropertyValue)
        {
            var searcher = ActiveDirectoryMethods.GetSearcher(ConnectionSettings);
            return ActiveDirectoryUserMethods.SearchUsersByProperty(searcher, PropertyName, PropertyValue);
        }

        public static ADUser FindUserBySAMAccountName(ADStepSettings ConnectionSettings, string SAMAccountName)
        {
            var searcher = ActiveDirectoryMethods.GetSearcher(ConnectionSettings);
            var result = ActiveDirectoryUserMethods.SearchUsersByProperty(searcher, "samAccountName", SAMAccountName);
            // Returns null when nothing matches, unlike FindGroupByName, which throws; when
            // several users match, the first is taken.
            return result != null && result.Length > 0 ? result[0] : null;
        }

        public static string FindUserBySAMAccountNameJSON(ADStepSettings ConnectionSettings, string SAMAccountName)
        {
            var searcher = ActiveDirectoryMethods.GetSearcher(ConnectionSettings);

            // Gotta do this manually to get extended properties to serialize.
            searcher.Filter = string.Format("(&(objectCategory=person)({0}={1}))", "SAMAccountName", ActiveDirectoryUserMethods.EscapeFilterValue(SAMAccountName));

            using SearchResultCollection theResult = searcher.FindAll();

            // The using declaration disposes the collection only when the method returns, after
            // Serialize has walked it.
            return JsonSerializer.Serialize<SearchResultCollection>(theResult);
        }

        public static ADUser[] GetAllUsers(ADStepSettings ConnectionSettings)
        {
            var searcher = ActiveDirectoryMethods.GetSearcher(ConnectionSettings);
            return ActiveDirectoryUserMethods.GetAllUsers(searcher);
        }
        
        [ExcludeMethodOnAutoRegister]
        public static void CreateUser(string serverIpOrDomain, string optionalContainer, string userName, string pwd, ADUser newUser)
        {
            CreateUser(new ADStepSettings(serverIpOrDomain, userName, pwd), optionalContainer, newUser);
        }
        /// <summary>
        /// Creates an enabled user in the given container from the Name, SAMAccountName, Email,
        /// Description and TelephoneNumber of newUser. No password is set here, and Save commits
        /// the account, throwing if the directory refuses it.
        /// </summary>
        public static void CreateUser(ADStepSettings ConnectionSettings, string optionalContainer, ADUser newUser)
        {
           
            PrincipalContext ctx = new PrincipalContext(ContextType.Domain,
                ConnectionSettings.ServerIPorName, optionalContainer,
                ConnectionSettings.User, ConnectionSettings.Password);

            var grp = new UserPrincipal(ctx)
            {
                Name = newUser.Name,
                SamAccountName = newUser.SAMAccountName,
                EmailAddress = newUser.Email,
                Description = newUser.Description,
                Enabled = true,
                VoiceTelephoneNumber = newUser.TelephoneNumber
            };
            grp.Save();
        }
    }
}
