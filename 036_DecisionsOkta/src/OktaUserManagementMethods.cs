using TorveNor.Design.Flow;
using Okta.Core;
using Okta.Core.Clients;
using Okta.Core.Models;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Decisions.Okta
{
    /// <summary>
    /// Provides static methods for manipulating Okta User and usergroup objects using the Okta API.
    /// </summary>
    [AutoRegisterMethodsOnClass(true, "Integration", "Okta")]
    public static class OktaUserManagementMethods
    {
        #region Client-generation methods
        // These are here for better code visibility across all methods in this class
        internal static UsersClient GetUsersClient() => OktaUtils.GetOktaClient().GetUsersClient();
        /// <summary>
        /// The groups client is bound to one user. Each call builds a new OktaClient, so settings
        /// are read again every time.
        /// </summary>
        internal static UserGroupsClient GetUserGroupsClient(User user) => OktaUtils.GetOktaClient().GetUserGroupsClient(user);
        /// <summary>
        /// Rejects users whose Id is null, empty or whitespace, which is the case for objects built
        /// by hand rather than read from Okta.
        /// </summary>
        internal static void VerifyUserHasId(OktaUser user) {
            if (String.IsNullOrWhiteSpace(user.Id))
            {
                throw new ArgumentException("User ID is missing: This step can only be used with users retrieved from Okta.");
            }
        }
        #endregion

        #region Retrieval methods

        public static OktaUser[] GetAllUsers() => 
            (from x in GetAllSdkUsers() select new OktaUser(x)).ToArray();

        internal static global::Okta.Core.Models.User[] GetAllSdkUsers()
        {
            return OktaUtils.GetAllPagedResults<User>(GetUsersClient());
        }

        public static OktaUser[] GetAllDeprovisionedUsers() =>
            (from x in GetAllDeprovisionedSdkUsers() select new OktaUser(x)).ToArray();

        /// <summary>
        /// Unlike GetAllSdkUsers, this does not go through GetAllPagedResults, so an OktaException
        /// here is passed through without being translated into a readable exception.
        /// </summary>
        internal static global::Okta.Core.Models.User[] GetAllDeprovisionedSdkUsers()
        {
            FilterBuilder filter = new FilterBuilder().Where(global::Okta.Core.Filters.User.Status).EqualTo("DEPROVISIONED");
            return GetUsersClient().GetFilteredEnumerator(filter, default(SearchType), 100).ToArray();
        }

        /// <summary>
        /// The user is converted back to the SDK type only to bind the user-groups client.
        /// </summary>
        public static OktaGroup[] GetGroupsForUser(OktaUser User) {
            VerifyUserHasId(User);
            return (from x in GetAllGroupsForSdkUser(User.ConvertToSdkType()) select new OktaGroup(x)).ToArray(); 
        }

        internal static Group[] GetAllGroupsForSdkUser(User user)
        {
            return OktaUtils.GetAllPagedResults<Group>(GetUserGroupsClient(user));
        }

        /// <summary>
        /// Allows you to retrieve the string value of an Okta custom attribute, given the name of the attribute. Returns "null" if the attribute is not present.
        /// </summary>
        /// <param name="User">OktaUser object, representing the user to retrieve the attribute value from.</param>
        /// <param name="Attribute">The name of the custom attribute to retrieve. (e.g.: "employeeNumber")</param>
        public static string GetCustomAttributeFromUser(OktaUser User, string Attribute)
        {
            // Returns null when there are no custom attributes or none with exactly this name
            // (case-sensitive). If names repeat, the first match wins.
            CustomAttribute attribute = User.Profile.CustomAttributes?.FirstOrDefault((CustomAttribute x) => x.Name == Attribute);
            return attribute?.Value;
        }

        /// <summary>
        /// Allows you to retrieve the string value of an Okta custom attribute, given the name of the attribute. Returns "null" if the attribute is not present.
        /// </summary>
        /// <param name="User">User object from the Okta API, representing the user to retrieve the attribute value from.</param>
        /// <param name="Attribute">The name of the custom attribute to retrieve. (e.g.: "employeeNumber")</param>
        internal static string GetCustomAttributeFromSdkUser(User User, string Attribute)
        {
            // The presence check makes a missing property return null.
            if (User.Profile.ContainsProperty(Attribute))
            {
                return User.Profile.GetProperty(Attribute);
            }
            else
            {
                return null;
            }
        }
        #endregion

        #region Single Okta User lifecycle management and modification methods

        /// <summary>
        /// Creates a new user in Okta.
        /// </summary>
        /// <param name="UserData">OktaUser object containing the data for the user to be created. This data cannot be modified while the user is being Activated.</param>
        /// <param name="GroupNamesForUser">Optional array of Group names to which the user is to be added.</param>
        /// <param name="ActivateImmediately">Optional; determines whether the User is created in an Active (true; default) or Staged (false) status.
        /// If set to 'false', the User must be Activated later via the ActivateOktaUser method in order to be able to sign in to Okta.</param>
        /// <returns>Returns an OktaUser object for the newly created user.</returns>
        public static OktaUser CreateUser(OktaUser UserData, String[] GroupNamesForUser, bool? ActivateImmediately)
        {

            // The ?. operator also covers a null UserData, so both cases raise the same
            // ArgumentException.
            if (UserData?.Profile == null)
            {
                throw new ArgumentException("User profile data is missing");
            }

            try
            {
                // Groups are resolved before the user is created, so an unknown group name aborts
                // without creating anyone.
                Group[] requestedGroups = null;
                if (GroupNamesForUser != null && GroupNamesForUser.Length != 0)
                {
                    try
                    {
                        GroupsClient groupsClient = OktaGroupManagementMethods.GetGroupsClient();
                        // ToArray runs every lookup now, inside this try. A lazy Select would run
                        // the lookups later, outside these catch blocks.
                        requestedGroups = GroupNamesForUser.Select(groupName =>
                        {
                            Group foundGroup = groupsClient.GetByName(groupName);
                            // A missing group can show up either as null or as the not-found code.
                            // Both produce the same message.
                            if (foundGroup == null)
                                throw new ArgumentException("One or more groups not found. User was not created.");
                            return foundGroup;
                        }).ToArray();
                    }
                    catch (OktaException e) when (e.ErrorCode == "E0000007")
                    {
                        // This code is the same value as OktaUtils.NOT_FOUND_CODE.
                        throw new ArgumentException("One or more groups not found. User was not created.");
                    }
                    catch (OktaException e)
                    {
                        throw OktaUtils.GetReadableException(e);
                    }
                }

                global::Okta.Core.Models.User sdkUser = UserData.ConvertToSdkType();
                UsersClient client = GetUsersClient();
                // A null ActivateImmediately means the user is activated.
                bool shouldActivate = ActivateImmediately ?? true;
                global::Okta.Core.Models.User createdUser = client.Add(sdkUser, shouldActivate);

                // Membership is added only after creation. If one Add fails, the user already
                // exists and keeps only the groups added so far. The error surfaces through the
                // outer catch.
                if (requestedGroups != null)
                {
                    GroupsClient groupsClient = OktaGroupManagementMethods.GetGroupsClient();
                    foreach (Group g in requestedGroups)
                    {
                        GroupUsersClient groupUserClient = OktaGroupManagementMethods.GetGroupUsersClient(g);
                        groupUserClient.Add(createdUser);
                    }
                }
                
                // Built from the Add response, which was read before any group membership was
                // added.
                return new OktaUser(createdUser);
            }
            catch (OktaException ex)
            {
                // The invalid-token check runs first, so bad credentials give the connection
                // message instead of the raw summary.
                OktaUtils.HandleInvalidTokenExceptions(ex);
                throw OktaUtils.GetReadableException(ex);
            }
        }

        /// <summary>
        /// Retrieves an Okta user based on their UserId.
        /// </summary>
        /// <param name="UserId">Id of the user to be retrieved. Must be a valid Id in Okta</param>
        /// <returns>OktaUser object; null if not found</returns>
        public static OktaUser GetUserById(String UserId)
        {
            try
            {
                // A not-found code returns null. Other Okta errors are rethrown as readable
                // exceptions.
                return new OktaUser(GetUsersClient().Get(UserId));
            }
            catch (OktaException ex)
            {
                OktaUtils.HandleInvalidTokenExceptions(ex);

                if (ex.ErrorCode == OktaUtils.NOT_FOUND_CODE)
                {
                    return null;
                }                    

                throw OktaUtils.GetReadableException(ex);
            }            
        }

        /// <summary>
        /// Retrieves an Okta user based on their username.
        /// </summary>
        /// <param name="UserName">Username of the user to be retrieved. Okta will search the first fields of the users Login, Email, or Secondary Email.</param>
        /// <returns>OktaUser object; null if not found</returns>
        public static OktaUser GetUserByUsername(String UserName)
        {
            try
            {
                // A not-found code returns null. Other Okta errors are rethrown as readable
                // exceptions.
                return new OktaUser(GetUsersClient().GetByUsername(UserName));
            }
            catch (OktaException ex)
            {
                OktaUtils.HandleInvalidTokenExceptions(ex);

                if (ex.ErrorCode == OktaUtils.NOT_FOUND_CODE)
                {
                    return null;
                }

                throw OktaUtils.GetReadableException(ex);
            }
        }

        /// <summary>
        /// Adds a user to an Okta group.
        /// </summary>
        /// <param name="User">OktaUser you wish to add to the group.</param>
        /// <param name="GroupName">Name of the Okta group you want to add the user to.</param>
        public static void AddUserToGroup(OktaUser User, String GroupName)
        {
            VerifyUserHasId(User);
            // A missing group name gives an ArgumentException before any membership call is made.
            OktaGroup group = OktaGroupManagementMethods.GetGroupByName(GroupName);
            if (group == null)
                throw new ArgumentException($"A group named '{GroupName}' does not exist.");
            OktaGroupManagementMethods.GetGroupUsersClient(group.ConvertToSdkType()).Add(User.ConvertToSdkType());
        }

        /// <summary>
        /// Removes a user from an Okta group.
        /// </summary>
        /// <param name="User">OktaUser you wish to remove from the group.</param>
        /// /// <param name="GroupName">Name of the Okta group you want to remove the user from.</param>
        public static void RemoveUserFromGroup(OktaUser User, String GroupName)
        {
            VerifyUserHasId(User);
            // A missing group name gives an ArgumentException before any membership call is made.
            OktaGroup group = OktaGroupManagementMethods.GetGroupByName(GroupName);
            if (group == null)
                throw new ArgumentException($"A group named '{GroupName}' does not exist.");
            OktaGroupManagementMethods.GetGroupUsersClient(group.ConvertToSdkType()).Remove(User.ConvertToSdkType());
        }

        /// <summary>
        /// Replaces profile and credential data for a given user with new OktaUser data. This is a full replace operation; any arguments provided will be changed to match the OktaUser parameters.
        /// </summary>
        /// <param name="User">OktaUser you wish to update; User must have a valid ID.</param>
        /// <returns>OktaUser object representing the Updated user.</returns>
        public static OktaUser UpdateUser(OktaUser User)
        {
            VerifyUserHasId(User);

            try
            {
                // The whole converted user is sent, including the credentials held on the object.
                global::Okta.Core.Models.User updatedUser = GetUsersClient().Update(User.ConvertToSdkType());
                return new OktaUser(updatedUser);
            }
            catch (OktaException ex)
            {
                OktaUtils.HandleInvalidTokenExceptions(ex);
                throw OktaUtils.GetReadableException(ex);
            }
        }

        /// <summary>
        /// Deactivates a given Okta user. The user will no longer be able to login to Okta. 
        /// </summary>
        /// <param name="User">OktaUser object representing the user to be deactivated. Must have a valid UserId.</param>
        /// <param name="FullyDeleteUser">Optional; If true, the user will be fully deleted instead of just deactivated. Use with caution: There is no way
        /// to retrieve the user once they have been deleted.</param>
        /// <returns>If FullyDelete = False, returns a deactivated OktaUser object; returns null if FullyDelete = True.</returns>
        public static OktaUser DeactivateUser(OktaUser User, bool? FullyDeleteUser)
        {
            VerifyUserHasId(User);
            UsersClient client = GetUsersClient();
            // The check uses the Status on the object passed in, which may be older than the
            // server's. An already DEPROVISIONED user goes straight to deletion.
            if (User.Status != "DEPROVISIONED") client.Deactivate(User.Id);
            // A null FullyDeleteUser counts as false.
            if (FullyDeleteUser == true)
            {
                client.Delete(User.Id);
                return null;
            }
            else
            {
                // Read again so the returned object carries the status set by the server.
                global::Okta.Core.Models.User returnedUser = client.Get(User.Id);
                return new OktaUser(returnedUser);
            }
        }

        /// <summary>
        /// Suspends a given Okta user. 
        /// </summary>
        /// <param name="User">OktaUser object representing the user to be suspended. Must have a valid UserId.</param>
        /// <returns>Returns an OktaUser object representing the suspended user with updated values.</returns>
        public static OktaUser SuspendUser(OktaUser User)
        {
            try
            {
                // This ArgumentException is not caught by the OktaException handler below and
                // reaches the caller unchanged.
                VerifyUserHasId(User);
                UsersClient client = GetUsersClient();
                client.Suspend(User.Id);

                // Suspend does not return the user, so it is read again to get the new status.
                global::Okta.Core.Models.User returnedUser = client.Get(User.Id);
                return new OktaUser(returnedUser);
            }
            catch (OktaException ex)
            {
                // Here, unlike in CreateUser, an invalid token gets no separate connection
                // message; it arrives through GetReadableException.
                if (ex.ErrorCode == "E0000001")
                {
                    throw new Exception($"Suspend failed for {User.Id}. (User might not have ACTIVE status.)");
                }
                else
                {
                    throw OktaUtils.GetReadableException(ex);
                }
            }
        }

        /// <summary>
        /// Unsuspends a given Okta user. Note: 'Suspended' users are NOT the same as 'Locked Out' users.
        /// </summary>
        /// <param name="User">OktaUser object representing the user to be unsuspended. Must have a valid UserId.</param>
        /// <returns>Returns an OktaUser object representing the unsuspended user with updated values.</returns>
        public static OktaUser UnsuspendUser(OktaUser User)
        {
            try
            {
                VerifyUserHasId(User);
                UsersClient client = GetUsersClient();
                client.Unsuspend(User.Id);

                global::Okta.Core.Models.User returnedUser = client.Get(User.Id);
                return new OktaUser(returnedUser);
            }
            catch (OktaException ex)
            {
                // Both the code and the exact summary text must match. Any other wording falls
                // through to the generic readable exception.
                if (ex.ErrorCode == "E0000001" && ex.ErrorSummary == "Api validation failed: unsuspendUser")
                {
                    throw new Exception($"Unsuspend failed for {User.Id}. (User might not be suspended.)");
                }
                else
                {
                    throw OktaUtils.GetReadableException(ex);
                }
            }
        }

        /// <summary>
        /// Unlocks an Okta user who has been locked out. Note: 'Locked-out' users are NOT the same as 'Suspended' users. 
        /// </summary>
        /// <param name="User">OktaUser object representing the user to be unlocked. Must have a valid UserId.</param>
        /// <returns>Returns an OktaUser object for the unlocked user.</returns>
        public static OktaUser UnlockUser(OktaUser User)
        {
            try
            {
                VerifyUserHasId(User);
                UsersClient client = GetUsersClient();
                client.Unlock(User.Id);

                global::Okta.Core.Models.User returnedUser = client.Get(User.Id);
                return new OktaUser(returnedUser);
            }
            catch (OktaException ex)
            {
                // Only this code gets the "might not be locked out" hint.
                if (ex.ErrorCode == "E0000032")
                {
                    throw new Exception($"Unlock failed for {User.Id}. (User might not be locked out.)");
                }
                else
                {
                    throw OktaUtils.GetReadableException(ex);
                }
            }
        }

        /// <summary>
        /// Prompts Okta to generate an email with a link to change the user's password.
        /// </summary>
        /// <param name="User">OktaUser object representing the user whose password is to be expired.</param>
        public static OktaUser ResetUserPassword(OktaUser User)
        {
            try
            {
                VerifyUserHasId(User);
                UsersClient client = GetUsersClient();
                client.ResetPassword(User.Id);

                global::Okta.Core.Models.User returnedUser = client.Get(User.Id);
                return new OktaUser(returnedUser);
            }
            catch (OktaException ex)
            {
                // Only this code gets the "already reset" hint.
                if (ex.ErrorCode == "E0000017")
                {
                    throw new Exception($"Password reset failed for {User.Id}. (Password might have already been reset for this user.)");
                }
                else
                {
                    throw OktaUtils.GetReadableException(ex);
                }
            }
        }

        /// <summary>
        /// Prompts Okta to generate an email with a link to change the user's password or to generate a new randomized plaintext password.
        /// </summary>
        /// <param name="User">OktaUser object representing the user whose password is to be expired or replaced with a temporary password.</param>
        /// <param name="UseTempPassword">If true, Okta will directly generate a new random plaintext password instead of sending an email.
        /// Using this option will prompt the user to change their password upon login. 
        /// If false (default), Okta will send the user an email with a link to manually change their password.</param>
        public static OktaUser ExpireUserPassword(OktaUser User, bool? UseTempPassword)
        {
            try
            {
                VerifyUserHasId(User);
                UsersClient client = GetUsersClient();
                // A null UseTempPassword means false, so an email is sent.
                string newPassword = client.ExpirePassword(User.Id, UseTempPassword.GetValueOrDefault());

                global::Okta.Core.Models.User returnedUser = client.Get(User.Id);
                // The re-read user does not carry the temporary password, so it is copied into
                // Credentials.Password for the caller.
                if (UseTempPassword == true)
                    returnedUser.Credentials.Password.Value = newPassword;
                return new OktaUser(returnedUser);
            }
            catch (OktaException ex)
            {
                if (ex.ErrorCode == "E0000017")
                {
                    throw new Exception($"Password expiration failed for {User.Id}. (Password might have already been reset for this user.)");
                }
                else
                {
                    throw OktaUtils.GetReadableException(ex);
                }
            }
        }
        #endregion Single Okta User lifecycle management and modification methods
    }
}
