/*
 * Wraps a remote Active Directory service as typed calls: each public method joins ServiceBaseUrl
 * with a fixed path under /API/ActiveDirectoryServices/JS/, puts its arguments into named
 * RestParameter entries, and hands them to RestServiceHelper.Call. Typed methods return whatever
 * Call gives back as the method's return type. This class holds no state beyond what the
 * constructor passes to the base class, so the methods need no call order and can be used on their
 * own.
 */
using System;
using System.Collections.Generic;
using TorveNor.ServiceLayer.Services;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Utilities.RESTServices;
using TorveNor.Data.ORMapper;
using System.Linq;
using System.Diagnostics.CodeAnalysis;

namespace TorveNor.ServiceLayer.Services.Accounts.ActiveDirectory
{
    /// <summary>
    /// Each method makes one request. The name sent for each argument is the string literal in its
    /// RestParameter, not the C# parameter name. Renaming a parameter therefore leaves requests
    /// unchanged, but editing a literal changes what is sent.
    /// </summary>
    public class ActiveDirectoryServicesClient : BaseAuthenticatedRestServiceClient, IActiveDirectoryServices, IAuthenticatedService
    {
        /// <summary>
        /// Does no work of its own; the URL goes straight to the base constructor.
        /// </summary>
        public ActiveDirectoryServicesClient(string baseUrlWithInstanceName) : base(baseUrlWithInstanceName)
        {

        }




        /// <summary>
        /// Arguments are added in signature order. The array from the helper is returned as is,
        /// with no filtering or null check here.
        /// </summary>
        public string[] GetListForActiveDirectory(AbstractUserContext userContext, ActiveDirectoryServerRegistation target, string parentNode, bool isOrgUnit) 
        {
            string hostRequestUrl = ServiceBaseUrl + "/API/ActiveDirectoryServices/JS/GetListForActiveDirectory";
            List<RestParameter> jsPostArgs = new List<RestParameter>();
			jsPostArgs.Add(new RestParameter("userContext", userContext));
			jsPostArgs.Add(new RestParameter("target", target));
			jsPostArgs.Add(new RestParameter("parentNode", parentNode));
			jsPostArgs.Add(new RestParameter("isOrgUnit", isOrgUnit));

            return RestServiceHelper.Call<System.String[]>(hostRequestUrl, jsPostArgs.ToArray());
        }
        /// <summary>
        /// Same request as GetListForActiveDirectory plus maxSize as a fifth parameter. Nothing
        /// here checks maxSize, so zero or negative values reach the server unchanged.
        /// </summary>
        public string[] GetLimitedListForActiveDirectory(AbstractUserContext userContext, ActiveDirectoryServerRegistation target, string parentNode, bool isOrgUnit, int maxSize) 
        {
            string hostRequestUrl = ServiceBaseUrl + "/API/ActiveDirectoryServices/JS/GetLimitedListForActiveDirectory";
            List<RestParameter> jsPostArgs = new List<RestParameter>();
			jsPostArgs.Add(new RestParameter("userContext", userContext));
			jsPostArgs.Add(new RestParameter("target", target));
			jsPostArgs.Add(new RestParameter("parentNode", parentNode));
			jsPostArgs.Add(new RestParameter("isOrgUnit", isOrgUnit));
			jsPostArgs.Add(new RestParameter("maxSize", maxSize));

            return RestServiceHelper.Call<System.String[]>(hostRequestUrl, jsPostArgs.ToArray());
        }
        /// <summary>
        /// Names the server by an editingContextId string instead of an
        /// ActiveDirectoryServerRegistation object; the other parameters mirror
        /// GetLimitedListForActiveDirectory.
        /// </summary>
        public string[] GetOrgsForActiveDirectory(AbstractUserContext userContext, string editingContextId, string parentNode, bool isOrgUnit, int maxSize) 
        {
            string hostRequestUrl = ServiceBaseUrl + "/API/ActiveDirectoryServices/JS/GetOrgsForActiveDirectory";
            List<RestParameter> jsPostArgs = new List<RestParameter>();
			jsPostArgs.Add(new RestParameter("userContext", userContext));
			jsPostArgs.Add(new RestParameter("editingContextId", editingContextId));
			jsPostArgs.Add(new RestParameter("parentNode", parentNode));
			jsPostArgs.Add(new RestParameter("isOrgUnit", isOrgUnit));
			jsPostArgs.Add(new RestParameter("maxSize", maxSize));

            return RestServiceHelper.Call<System.String[]>(hostRequestUrl, jsPostArgs.ToArray());
        }
        /// <summary>
        /// Sends searchNode where the list calls send parentNode, with the target as a whole
        /// registration object.
        /// </summary>
        public string[] SearchListForActiveDirectory(AbstractUserContext userContext, ActiveDirectoryServerRegistation target, string searchNode, bool isOrgUnit) 
        {
            string hostRequestUrl = ServiceBaseUrl + "/API/ActiveDirectoryServices/JS/SearchListForActiveDirectory";
            List<RestParameter> jsPostArgs = new List<RestParameter>();
			jsPostArgs.Add(new RestParameter("userContext", userContext));
			jsPostArgs.Add(new RestParameter("target", target));
			jsPostArgs.Add(new RestParameter("searchNode", searchNode));
			jsPostArgs.Add(new RestParameter("isOrgUnit", isOrgUnit));

            return RestServiceHelper.Call<System.String[]>(hostRequestUrl, jsPostArgs.ToArray());
        }
        /// <summary>
        /// Search counterpart keyed by editingContextId, paired with SearchListForActiveDirectory
        /// the way GetOrgsForActiveDirectory is paired with the list calls.
        /// </summary>
        public string[] SearchADListByEditingContextId(AbstractUserContext userContext, string editingContextId, string searchNode, bool isOrgUnit) 
        {
            string hostRequestUrl = ServiceBaseUrl + "/API/ActiveDirectoryServices/JS/SearchADListByEditingContextId";
            List<RestParameter> jsPostArgs = new List<RestParameter>();
			jsPostArgs.Add(new RestParameter("userContext", userContext));
			jsPostArgs.Add(new RestParameter("editingContextId", editingContextId));
			jsPostArgs.Add(new RestParameter("searchNode", searchNode));
			jsPostArgs.Add(new RestParameter("isOrgUnit", isOrgUnit));

            return RestServiceHelper.Call<System.String[]>(hostRequestUrl, jsPostArgs.ToArray());
        }
        /// <summary>
        /// Sends only adUser, with no user context, and returns the registration given by the
        /// helper.
        /// </summary>
        public ActiveDirectoryServerRegistation GetActiveDirectoryServerRegistationForUser(string adUser) 
        {
            string hostRequestUrl = ServiceBaseUrl + "/API/ActiveDirectoryServices/JS/GetActiveDirectoryServerRegistationForUser";
            List<RestParameter> jsPostArgs = new List<RestParameter>();
			jsPostArgs.Add(new RestParameter("adUser", adUser));

            return RestServiceHelper.Call<ActiveDirectoryServerRegistation>(hostRequestUrl, jsPostArgs.ToArray());
        }
        /// <summary>
        /// The context goes out under the name user rather than userContext, as in TestLogin.
        /// </summary>
        public PortableActiveDirectoryServerRegistation[] GetPortableServerRegistrations(AbstractUserContext user) 
        {
            string hostRequestUrl = ServiceBaseUrl + "/API/ActiveDirectoryServices/JS/GetPortableServerRegistrations";
            List<RestParameter> jsPostArgs = new List<RestParameter>();
			jsPostArgs.Add(new RestParameter("user", user));

            return RestServiceHelper.Call<PortableActiveDirectoryServerRegistation[]>(hostRequestUrl, jsPostArgs.ToArray());
        }
        /// <summary>
        /// Uses the non-generic Call, so the caller gets no result from this request.
        /// </summary>
        public void AddActiveDirectoryAccount(string adUser) 
        {
            string hostRequestUrl = ServiceBaseUrl + "/API/ActiveDirectoryServices/JS/AddActiveDirectoryAccount";
            List<RestParameter> jsPostArgs = new List<RestParameter>();
			jsPostArgs.Add(new RestParameter("adUser", adUser));

            RestServiceHelper.Call(hostRequestUrl, jsPostArgs.ToArray());
        }
        /// <summary>
        /// Takes no arguments, so the empty list becomes a zero-length array for the helper.
        /// </summary>
        public ActiveDirectorySettings GetActiveDirectorySettings() 
        {
            string hostRequestUrl = ServiceBaseUrl + "/API/ActiveDirectoryServices/JS/GetActiveDirectorySettings";
            List<RestParameter> jsPostArgs = new List<RestParameter>();

            return RestServiceHelper.Call<ActiveDirectorySettings>(hostRequestUrl, jsPostArgs.ToArray());
        }
        /// <summary>
        /// domainAndUserName and password are passed as given. No check of the Domain\Username form
        /// is done here.
        /// </summary>
        public ActiveDirectoryLoginTestResult TestLogin(AbstractUserContext user, string domainAndUserName, string password) 
        {
            string hostRequestUrl = ServiceBaseUrl + "/API/ActiveDirectoryServices/JS/TestLogin";
            List<RestParameter> jsPostArgs = new List<RestParameter>();
			jsPostArgs.Add(new RestParameter("user", user));
			jsPostArgs.Add(new RestParameter("domainAndUserName", domainAndUserName));
			jsPostArgs.Add(new RestParameter("password", password));

            return RestServiceHelper.Call<ActiveDirectoryLoginTestResult>(hostRequestUrl, jsPostArgs.ToArray());
        }
        /// <summary>
        /// foundMembers is sent as one array-valued parameter next to serverId. The returned string
        /// array is passed back unchanged.
        /// </summary>
        public string[] SyncFoundUsers(AbstractUserContext userContext, string serverId, ActiveDirectoryMember[] foundMembers) 
        {
            string hostRequestUrl = ServiceBaseUrl + "/API/ActiveDirectoryServices/JS/SyncFoundUsers";
            List<RestParameter> jsPostArgs = new List<RestParameter>();
			jsPostArgs.Add(new RestParameter("userContext", userContext));
			jsPostArgs.Add(new RestParameter("serverId", serverId));
			jsPostArgs.Add(new RestParameter("foundMembers", foundMembers));

            return RestServiceHelper.Call<System.String[]>(hostRequestUrl, jsPostArgs.ToArray());
        }
        /// <summary>
        /// The context is sent under the name agentUserContext, as in DeactivateADLDAPUsers.
        /// </summary>
        public string[] GetUserIdentifiersForADLDAPServerId(AbstractUserContext agentUserContext, string serverId) 
        {
            string hostRequestUrl = ServiceBaseUrl + "/API/ActiveDirectoryServices/JS/GetUserIdentifiersForADLDAPServerId";
            List<RestParameter> jsPostArgs = new List<RestParameter>();
			jsPostArgs.Add(new RestParameter("agentUserContext", agentUserContext));
			jsPostArgs.Add(new RestParameter("serverId", serverId));

            return RestServiceHelper.Call<System.String[]>(hostRequestUrl, jsPostArgs.ToArray());
        }
        /// <summary>
        /// userIds is sent as one array parameter, and like AddActiveDirectoryAccount this returns
        /// nothing. The output of GetUserIdentifiersForADLDAPServerId has the same string[] type,
        /// so it can be passed here as userIds.
        /// </summary>
        public void DeactivateADLDAPUsers(AbstractUserContext agentUserContext, string serverId, string[] userIds) 
        {
            string hostRequestUrl = ServiceBaseUrl + "/API/ActiveDirectoryServices/JS/DeactivateADLDAPUsers";
            List<RestParameter> jsPostArgs = new List<RestParameter>();
			jsPostArgs.Add(new RestParameter("agentUserContext", agentUserContext));
			jsPostArgs.Add(new RestParameter("serverId", serverId));
			jsPostArgs.Add(new RestParameter("userIds", userIds));

            RestServiceHelper.Call(hostRequestUrl, jsPostArgs.ToArray());
        }
    }
}
