/*
 * Declares a WCF contract over directory servers, built on IAuthenticatedService. Most operations
 * take an AbstractUserContext, and they pick the server in one of three ways: a full
 * ActiveDirectoryServerRegistation object, an editingContextId string, or a serverId string.
 * Listings, searches and synced results all come back as string arrays.
 */
using System.ServiceModel;
using TorveNor.ServiceLayer.Utilities;

namespace TorveNor.ServiceLayer.Services.Accounts.ActiveDirectory
{
	[ServiceContract]
	public interface IActiveDirectoryServices : IAuthenticatedService
	{
		[OperationContract]
		string[] GetListForActiveDirectory(AbstractUserContext userContext, ActiveDirectoryServerRegistation target, string parentNode, bool isOrgUnit);

		/// <summary>
		/// Same inputs as GetListForActiveDirectory, plus the int maxSize.
		/// </summary>
		[OperationContract]
		string[] GetLimitedListForActiveDirectory(AbstractUserContext userContext, ActiveDirectoryServerRegistation target, string parentNode, bool isOrgUnit, int maxSize);

		/// <summary>
		/// Picks the server by editingContextId instead of a registration object, and still takes
		/// maxSize.
		/// </summary>
		[OperationContract]
		string[] GetOrgsForActiveDirectory(AbstractUserContext userContext, string editingContextId, string parentNode, bool isOrgUnit, int maxSize);

		[OperationContract]
		string[] SearchListForActiveDirectory(AbstractUserContext userContext, ActiveDirectoryServerRegistation target, string searchNode, bool isOrgUnit);

		/// <summary>
		/// The search counterpart of GetOrgsForActiveDirectory: it also picks the server by editing
		/// context id.
		/// </summary>
		[OperationContract]
		string[] SearchADListByEditingContextId(AbstractUserContext userContext, string editingContextId, string searchNode, bool isOrgUnit);

		/// <summary>
		/// Takes no user context, only the adUser string.
		/// </summary>
		[OperationContract]
		ActiveDirectoryServerRegistation GetActiveDirectoryServerRegistationForUser(string adUser);

		[OperationContract]
		PortableActiveDirectoryServerRegistation[] GetPortableServerRegistrations(AbstractUserContext user);

		[OperationContract]
		void AddActiveDirectoryAccount(string adUser);

		[OperationContract]
		ActiveDirectorySettings GetActiveDirectorySettings();

		[OperationContract]
		ActiveDirectoryLoginTestResult TestLogin(AbstractUserContext user, string domainAndUserName, string password);

		/// <summary>
		/// Takes a serverId string and an array of ActiveDirectoryMember, and returns a string
		/// array.
		/// </summary>
		[OperationContract]
		string[] SyncFoundUsers(AbstractUserContext userContext, string serverId, ActiveDirectoryMember[] foundMembers);
		/// <summary>
		/// This method and DeactivateADLDAPUsers take an agent context and the same serverId. This
		/// one returns user identifiers, and the next one takes an array of user ids.
		/// </summary>
		[OperationContract]
		string[] GetUserIdentifiersForADLDAPServerId(AbstractUserContext agentUserContext, string serverId);
		[OperationContract]
		void DeactivateADLDAPUsers(AbstractUserContext agentUserContext, string serverId, string[] userIds);
	}
}
