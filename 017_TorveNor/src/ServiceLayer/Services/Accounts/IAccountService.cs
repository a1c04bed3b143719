/*
 * Declares the WCF service contract for accounts: sign-in and sign-out, password and email
 * changes, account creation and lookup, module rights, groups, impersonation, confirmation, and
 * two recovery flows (security questions and reset tokens). It inherits the generic entity,
 * activation, authentication and initialisation contracts, so its members add to those. Most
 * operations take an AbstractUserContext first. Those that do not work from an email address,
 * code, token or IP address alone. The login operations return a SessionUserContext, which is the
 * type Logout and SpecifySessionTimezone require.
 */
using System;
using System.ServiceModel;
using TorveNor.ServiceLayer.Actions;
using TorveNor.ServiceLayer.Utilities;

namespace TorveNor.ServiceLayer.Services.Accounts
{
	[ServiceContract]
	public interface IAccountService : IBaseEntityService<Account>, IBaseEntityActivationService, IAuthenticatedService, IInitializableService, IInitializable
	{
		#region Account Login
		/// <summary>
		/// Takes an AbstractUserContext and returns a SessionUserContext. The variants below take
		/// the same context plus an IP address or a time-zone id, or are named
		/// WithoutSharedSession.
		/// </summary>
		[OperationContract]
		SessionUserContext LoginUser(AbstractUserContext context);

		[OperationContract]
		SessionUserContext LoginUserWithIP(AbstractUserContext context, string userIPAddress);

		[OperationContract]
		SessionUserContext LoginWithoutSharedSession(AbstractUserContext context);

		[OperationContract]
		SessionUserContext LoginUserWithTimeZoneInfo(AbstractUserContext context, string timeZoneId);

		/// <summary>
		/// Combines the two variants above it: no shared session, plus a time-zone id.
		/// </summary>
		[OperationContract]
		SessionUserContext LoginWithoutSharedSessionWithTimeZoneInfo(AbstractUserContext context, string timeZoneId);

		/// <summary>
		/// Takes a SessionUserContext rather than an AbstractUserContext, so it needs a session
		/// that a login call returned.
		/// </summary>
		[OperationContract]
		void SpecifySessionTimezone(SessionUserContext context, string timeZoneId);

		/// <summary>
		/// Takes no arguments and no user context.
		/// </summary>
		[OperationContract]
		bool IsInstanceUsingDefaultSettings();

		/// <summary>
		/// Targets an account by id. SetMyEmailAddress below takes no account id.
		/// </summary>
		[OperationContract]
		void SetEmailAddress(AbstractUserContext context, String accountId, String newEmailAddress);

		[OperationContract]
		void SetMyEmailAddress(AbstractUserContext context, String newEmailAddress);

		/// <summary>
		/// This operation and the password operations down to ResetAndSendUserPasswordCustomText
		/// take no user context; the email address is the only account key.
		/// </summary>
		[OperationContract]
		void SendUserOldPassword(string emailAddress);

		/// <summary>
		/// The CustomText variants add a sender address, a subject and a body template, and pass
		/// the template as one string.
		/// </summary>
		[OperationContract]
		void SendUserOldPasswordCustomText(string emailAddress, string fromAddress, string subject, string bodyTextWithParams);

		[OperationContract]
		void ChangeUserPassword(string emailAddress, string oldPassword, string newPassword);

		[OperationContract]
		void ResetAndSendUserPassword(string emailAddress);

		[OperationContract]
		void ResetAndSendUserPasswordCustomText(string emailAddress, string fromAddress, string subject, string bodyTextWithParams);

		/// <summary>
		/// Returns void, so it reports nothing through a return value.
		/// </summary>
		[OperationContract]
		void CheckUserContext(AbstractUserContext context);

		[OperationContract]
		string GetAccountIDBySessionID(AbstractUserContext userContext, string sessionID);

		/// <summary>
		/// Returns only the id. GetCurrentAccount below returns the whole Account for the same
		/// context.
		/// </summary>
		[OperationContract]
		string GetCurrentAccountID(AbstractUserContext userContext);

		[OperationContract]
		Account GetCurrentAccount(AbstractUserContext userContext);

		/// <summary>
		/// Takes a SessionUserContext, whereas LogoutBySessionId needs only the session id string.
		/// </summary>
		[OperationContract]
		void Logout(SessionUserContext context);

		[OperationContract]
		void LogoutBySessionId(string sessionId);
		#endregion   

		#region Account Management      
		/// <summary>
		/// The two creation paths differ in how groups are given: this one takes group id strings
		/// and returns nothing, while AddNewAccount takes Group objects and returns a string.
		/// </summary>
		[OperationContract]
		void AddNewAccountByGroupsIDs(AbstractUserContext userContext, Account account, string[] memberOf, string password);

		[OperationContract]
		string AddNewAccount(AbstractUserContext userContext, Account account, Group[] memberOf, string password);

		/// <summary>
		/// Needs no user context, and takes address, person data and a phone number along with the
		/// account.
		/// </summary>
		[OperationContract]
		Account AddNewAccountWithoutUserContext(Account accountObj, Group[] memberOf, string password, Organization.Address addressObj, Organization.PersonData persoData, string phoneNumber);

		/// <summary>
		/// Deprecated, please use AddNewAccountWithoutUserContext instead.
		/// </summary>
		[Obsolete("Deprecated, please use AddNewAccountWithoutUserContext instead.")]
		Account AddNewAccountWihtoutUserContext(Account accountObj, Group[] memberOf, string password, Organization.Address addressObj, Organization.PersonData persoData, string phoneNumber);

		/// <summary>
		/// Targets any account by id with no old password. ChangePassword below has no account id
		/// but requires the old password.
		/// </summary>
		[OperationContract]
		void SetPassword(AbstractUserContext userContext, string accountId, string newPassword);

		[OperationContract]
		void ChangePassword(AbstractUserContext userContext, string oldPassword, string newPassword);

		[OperationContract]
		Account GetByEmail(AbstractUserContext userContext, string emailAddress);

		/// <summary>
		/// Batch form of GetByEmail: an array of addresses in, an array of accounts out.
		/// </summary>
		[OperationContract]
		Account[] GetByEmails(AbstractUserContext userContext, string[] emailAddresses);

		/// <summary>
		/// includeDeletedAccounts defaults to false when a C# caller omits it.
		/// </summary>
		[OperationContract]
		Account GetByUserIdentifier(AbstractUserContext userContext, string userIdentifier, bool includeDeletedAccounts = false);
		#endregion
		#region Module Rights
		/// <summary>
		/// Rights are named by class name string, and the administrator flag is set per grant.
		/// RemoveModuleRights takes no such flag.
		/// </summary>
		[OperationContract]
		void AddModuleRights(AbstractUserContext userContext, string accountId, string moduleRightsClassName, bool isModuleRightsAdministrator);

		[OperationContract]
		void RemoveModuleRights(AbstractUserContext userContext, string accountId, string moduleRightsClassName);

		[OperationContract]
		string[] GetAllModuleRights(AbstractUserContext userContext);

		/// <summary>
		/// Per-account list, while GetAllModuleRights takes no account id.
		/// </summary>
		[OperationContract]
		string[] GetAccountModuleRightsList(AbstractUserContext userContext, string accountId);
		#endregion

		#region Account Groups       

		/// <summary>
		/// Takes a whole array of group ids. RemoveAccountFromGroup takes one group, and
		/// AddAccountToGroups takes an array.
		/// </summary>
		[OperationContract]
		void SetAccountGroups(AbstractUserContext userContext, string accountId, string[] groupsIds);

		[OperationContract]
		void RemoveAccountFromGroup(AbstractUserContext userContext, string accountId, string groupId);

		#endregion

		#region Account Search & Folders  

		/// <summary>
		/// desiredCount is an int passed by the caller. The result is an AccountSearchReturn, not
		/// an array.
		/// </summary>
		[OperationContract]
		AccountSearchReturn GetAccountsForFolder(AbstractUserContext userContext, string folderid, int desiredCount);

		[OperationContract]
		AccountSearchReturn SearchAccounts(AbstractUserContext userContext, string searchText, string folderId, string groupId, int desiredCount);

		/// <summary>
		/// Returns AccountInfo[] rather than AccountSearchReturn, and takes no folder or group
		/// filter.
		/// </summary>
		[OperationContract]
		AccountInfo[] SearchAccountsAndReturnInfos(AbstractUserContext userContext, string searchText, int desiredCount);

		/// <summary>
		/// Same parameters as SearchAccounts.
		/// </summary>
		[OperationContract]
		AccountSearchReturn SearchAccountsInFolderAndSubFolders(AbstractUserContext userContext, string searchText, string folderId, string groupId, int desiredCount);

		#endregion

		#region Impersonation
		/// <summary>
		/// Has no OperationContract, so it is not exposed as a service operation; it can be called
		/// only through the interface itself.
		/// </summary>
		ImpersonationAllowedReturn ImpersonationAllowedForContext(AbstractUserContext context);

		/// <summary>
		/// Returns whole accounts. GetAccountIdsICanImpersonate returns only entity identifiers for
		/// the same context.
		/// </summary>
		[OperationContract]
		Account[] GetSpecifiedAccountsICanImpersonate(AbstractUserContext context);

		/// <summary>
		/// Picks the target account by email address and returns a string.
		/// </summary>
		[OperationContract]
		string GetImpersonationSession(AbstractUserContext context, string emailAddress);

		[OperationContract]
		Folder.EntityIdentifier[] GetAccountIdsICanImpersonate(AbstractUserContext context);
		#endregion       

		/// <summary>
		/// Takes a rights object, whereas AddModuleRights takes a class name and a flag.
		/// </summary>
		[OperationContract]
		void AddModuleRightsInstance(AbstractUserContext userContext, String accountID, AbstractModuleRights rights);

		/// <summary>
		/// id is an array, so several ids go in one call.
		/// </summary>
		[OperationContract]
		AccountAndGroupsReturn GetAccountAndGroupInfo(AbstractUserContext userContext, string[] id);

		[OperationContract]
		void AddAccountToGroups(AbstractUserContext userContext, String accountId, String[] groupIds);

		/// <summary>
		/// Saves an account with no user context.
		/// </summary>
		[OperationContract]
		void SaveWithoutUserContext(Account account);

		[OperationContract]
		string UpdateAccount(AbstractUserContext userContext, Account account);

		[OperationContract]
		Account GetAccountByPhoneNumber(AbstractUserContext userContext, string phoneNumber);

		/// <summary>
		/// Activation and deactivation here are keyed by email address, not by account id.
		/// </summary>
		[OperationContract]
		void ActivateAccount(AbstractUserContext userContext, string emailAddress);

		[OperationContract]
		void DeactivateAccount(AbstractUserContext userContext, string emailAddress);

		[OperationContract]
		bool CheckAccountIsConfirmed(Account account);

		/// <summary>
		/// Needs only the confirmation code and returns a string.
		/// </summary>
		[OperationContract]
		string ConfirmAccount(string confirmationCode);

		[OperationContract]
		void SendConfirmationEmailToAccount(string emailAddress);
		
		/// <summary>
		/// Same as SendConfirmationEmailToAccount, plus a string array of parameters.
		/// </summary>
		[OperationContract]
		void SendConfirmationEmailToAccountWithParameters(string emailAddress, string[] parameters);

		/// <summary>
		/// Takes two account ids, named importer and exporter.
		/// </summary>
		[OperationContract]
		void CloneAccountConfiguration(AbstractUserContext userContext, string importerAccountId, string exporterAccountId);

		#region Forgot Password/Security Answer

		/// <summary>
		/// The singular forms check one answer. The plural forms, from
		/// GetSecurityQuestionsForAccount on, pass the question text with the answer.
		/// </summary>
		[OperationContract]
		string GetSecurityQuestionForAccount(string emailAddress);

		[OperationContract]
		bool ConfirmSecurityAnswerForAccount(string emailAddress, string securityAnswer);

		/// <summary>
		/// Checks the answer and sets the password in one call.
		/// </summary>
		[OperationContract]
		void CheckSecurityAnswerAndSetPassword(string emailAddress, string securityAnswer, string newPassword);

		[OperationContract]
		string[] GetSecurityQuestionsForAccount(string emailAddress);

		[OperationContract]
		bool ConfirmSecurityQuestionAndAnswerForAccount(string emailAddress, string securityQuestion, string securityAnswer);

		[OperationContract]
		void CheckSecurityQuestionAndAnswerAndSetPassword(string emailAddress, string securityQuestion, string securityAnswer, string newPassword);

		#endregion

		[OperationContract]
		bool IsValidPassword(string password);

		/// <summary>
		/// Takes a username and password with no user context, and returns a bool.
		/// </summary>
		[OperationContract]
		bool IsValidActiveDirectoryUser(string username, string password);

		[OperationContract]
		Account GetAccountByHomeFolderId(AbstractUserContext userContext, string homeFolderId);

		/// <summary>
		/// Needs no user context, only the code.
		/// </summary>
		[OperationContract]
		Account GetAccountByConfirmationCode(string confirmationCode);

		[OperationContract]
		string GetAuthenticationId(AbstractUserContext userContext);

		[OperationContract]
		bool AccountHasManager(AbstractUserContext userContext, string accountId);

		[OperationContract]
		Account GetAccountManager(AbstractUserContext userContext, string accountId);

		[OperationContract]
		Account GetAccountsByEmployeeId(AbstractUserContext userContext, string employeeId);

		[OperationContract]
		Account[] GetAccountsByFirstAndLastName(AbstractUserContext userContext, string firstName, string lastName);

		[OperationContract]
		void SetCurrentAccountCulture(AbstractUserContext userContext, string cultureName);

		/// <summary>
		/// Takes an array, so several action types are set in one call.
		/// </summary>
		[OperationContract]
		void SetSessionActionsType(AbstractUserContext userContext, EntityActionType[] actionType);

		/// <summary>
		/// Takes two contexts: the caller's and the one to check. The WithoutLogin variant below
		/// drops the caller's context.
		/// </summary>
		[OperationContract]
		void CheckUserContextWithIpAddress(AbstractUserContext context, AbstractUserContext contextToCheck, string callerIPAddress);

		[OperationContract]
		void CheckUserContextWithIpAddressWithoutLogin(string callerIPAddress, AbstractUserContext contextToCheck);

		/// <summary>
		/// Returns the token as a string. GetContextFromJWTToken takes such a string and returns a
		/// SessionUserContext.
		/// </summary>
		[OperationContract]
		string LoginAndGetJWTToken(string userName, string password);

		[OperationContract]
		TorveNor.ServiceLayer.Utilities.SessionUserContext GetContextFromJWTToken(string token);

		#region Forgot Password & Token Reset

		/// <summary>
		/// Takes an email address. The two operations after it take a tokenKey string instead. None
		/// of the three takes a user context.
		/// </summary>
		[OperationContract]
		void SendResetPasswordLink(string emailAddress);

		[OperationContract]
		void AuthenticateResetPasswordTokenKey(string tokenKey);

		/// <summary>
		/// The password parameter is named encryptedPassword.
		/// </summary>
		[OperationContract]
		void SetPasswordByTokenKey(string tokenKey, string encryptedPassword);

		#endregion

		#region Popup Notification

		[OperationContract]
		AccountPopupNotificationSetting GetPopupNotificationSettings(AbstractUserContext userContext);

		/// <summary>
		/// The save takes only a DoNotShowNotificationType value, while the read returns an
		/// AccountPopupNotificationSetting.
		/// </summary>
		[OperationContract]
		void SavePopupNotificationSettings(AbstractUserContext userContext, DoNotShowNotificationType doNotShowNotificationType);

		#endregion

		#region Group Membership

		/// <summary>
		/// The count operations return int?, so null is a possible result. Limit is also nullable
		/// in the list and filter operations.
		/// </summary>
		[OperationContract]
		int? GetGroupCountByAccountId(AbstractUserContext userContext, string AccountId);

		[OperationContract]
		Group[] GetGroupsByAccountId(AbstractUserContext userContext, string AccountId, int? Limit);

		[OperationContract]
		Group[] FilterAssociatedGroupsByAccountId(AbstractUserContext userContext, string AccountId, string FilterString, int? Limit);

		/// <summary>
		/// The Abstained operations mirror the three associated-group operations above, with the
		/// same parameters.
		/// </summary>
		[OperationContract]
		int? GetAbstainedGroupCountByAccountId(AbstractUserContext userContext, string AccountId);

		[OperationContract]
		Group[] GetAbstainedGroupsByAccountId(AbstractUserContext userContext, string AccountId, int? Limit);

		[OperationContract]
		Group[] FilterAbstainedGroupsByAccountId(AbstractUserContext userContext, string AccountId, string FilterString, int? Limit);

		#endregion
	}
}
