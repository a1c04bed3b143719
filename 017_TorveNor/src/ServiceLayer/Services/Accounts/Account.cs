/*
 * Keeps one platform account as an ORM entity: its profile and login settings, a password kept
 * only as a hash, its own module rights, and the accounts allowed to impersonate it. Group
 * membership is read straight from the join table and cached per account id in a static dictionary
 * shared by all instances and threads. SetGroups, RemoveAccountGroupJoin and AfterSave empty the
 * whole cache, so the next read queries again. Rights lookups check the account's own rights first
 * and then walk its groups, linked groups included. Password checks hash the given text the same
 * way SetPassword did and compare the bytes.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using System.Text;
using TorveNor.Data.ORMapper;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Properties;
using TorveNor.ServiceLayer.Actions;
using TorveNor.ServiceLayer.Actions.Common;
using TorveNor.ServiceLayer.Utilities;

namespace TorveNor.ServiceLayer.Services.Accounts
{
    /// <summary>
    /// A user of the platform: a row of entity_account. Its groups are held in account_group_join,
    /// its own rights (beside those of its groups) and the accounts allowed to impersonate it are
    /// stored with it.
    /// </summary>
    [ORMEntity("entity_account")]
    [DataContract]
    [Exportable]
    [Writable]
    public class Account : AbstractFolderEntity
    {
        /// <summary>
        /// IsAdministrator treats this account id as an administrator whatever its groups.
        /// </summary>
        public const string SystemAccountID = "SYSTEM ACCOUNT";
        /// <summary>
        /// Group id that makes IsAdministrator true for its members, whether they are in it
        /// directly or through a group link.
        /// </summary>
        public const string ADMINISTRATORS_GROUP_ID = "ADMINISTRATORS GROUP";
        /// <summary>
        /// Shared by the many-to-many relationship, the membership query and the delete in
        /// RemoveAccountGroupJoin, so all three touch the same rows.
        /// </summary>
        internal const string ACCOUNT_GROUP_JOIN_TABLE = "account_group_join";

        /// <summary>
        /// Group ids per account id, direct and linked; see ClearUserCaches.
        /// </summary>
        private static ConcurrentDictionary<string, string[]> groupIdsByAccount = new ConcurrentDictionary<string, string[]>();

        /// <summary>
        /// Primary key; it is also the prefix of the group cache key, and an empty id yields no
        /// groups without a query.
        /// </summary>
        [ORMPrimaryKeyField]
        private string accountID;

        /// <summary>
        /// Raw hash bytes, decoded from the Base64 text of PasswordUtilities.GeneratePasswordHash;
        /// only SetPassword and SetPasswordHash write it, because the public property has no
        /// setter.
        /// </summary>
        [ORMField("password_hash", typeof(ORMBinaryFieldConverter))]
        private byte[] passwordHash;

        // The clear text given to SetPassword on this instance; never stored.
        private string clearTextPassword;

        [WritableValue, ORMField("email_address")]
        private string emailAddress;

        [WritableValue, ORMField("first_name")]
        private string firstName;

        [WritableValue, ORMField("middle_initial")]
        private string middleInitial;

        [WritableValue, ORMField("last_name")]
        private string lastName;

        [WritableValue, ORMField("job_title")]
        private string jobTitle;

        [WritableValue, ORMField("employee_id")]
        private string employeeID;

        [WritableValue, ORMField("department")]
        private string department;

        [WritableValue, ORMField("company")]
        private string company;

        /// <summary>
        /// Login name the Active Directory sync matches on, either as
        /// DomainLoginPrefix\sAMAccountName or as the bare sAMAccountName.
        /// </summary>
        [WritableValue, ORMField("user_identifier")]
        private string userIdentifier;

        /// <summary>
        /// The Active Directory sync sets this to the registered server's Id when it creates the
        /// account.
        /// </summary>
        [WritableValue, ORMField("identity_provider_id")]
        private string identityProviderID;

        [WritableValue, ORMField("account_picture_id", typeof(KeyFieldConverter))]
        private string accountPictureID;

        [WritableValue, ORMField("home_folder_id", typeof(KeyFieldConverter))]
        private string homeFolderID;

        [WritableValue, ORMField("default_folder_id", typeof(KeyFieldConverter))]
        private string defaultFolderId;

        [WritableValue, ORMField("language_name")]
        private string languageName;

        [WritableValue, ORMField("user_culture")]
        private string userCulture;

        [WritableValue, ORMField("timezone_name")]
        private string timezoneName;

        /// <summary>
        /// Set by the Active Directory sync from the user's uSNChanged value.
        /// </summary>
        [WritableValue, ORMField("last_usn")]
        private long lastUSN;

        /// <summary>
        /// IsSSOAccount reads every value but Password and ActiveDirectory as single sign-on.
        /// </summary>
        [WritableValue, ORMField("authentication_type", typeof(EnumFieldConverter))]
        private UserAuthenticationType authenticationType;

        [WritableValue, ORMField("user_type", typeof(EnumFieldConverter))]
        private AccountType userType;

        /// <summary>
        /// New accounts start active, and ShowHints and CanUsePortal below also start true.
        /// </summary>
        [WritableValue, ORMField("is_active")]
        private bool isActive = true;

        // A new account is confirmed (AccountSteps.CreateAccount); an invited one is made
        // unconfirmed by its caller.
        [WritableValue, ORMField("is_confirmed")]
        private bool isConfirmed = true;

        [WritableValue, ORMField("never_expires")]
        private bool neverExpires;

        [WritableValue, ORMField("show_hints")]
        private bool showHints = true;

        [WritableValue, ORMField("can_use_portal")]
        private bool canUsePortal = true;

        [WritableValue, ORMField("must_change_password_on_next_login")]
        private bool mustChangePasswordOnNextLogin;

        /// <summary>
        /// Failed login count; SetPassword puts it back to zero.
        /// </summary>
        [WritableValue, ORMField("number_of_attempts")]
        private int numberOfAttempts;

        /// <summary>
        /// SetPassword writes the current UTC time here.
        /// </summary>
        [WritableValue, ORMField("last_password_reset_date")]
        private DateTime lastPasswordResetDate;

        [WritableValue, ORMField("first_login_date")]
        private DateTime firstLoginDate;

        [WritableValue, ORMField("last_login_date")]
        private DateTime lastLoginDate;

        [WritableValue, ORMField("security_question")]
        private string securityQuestion;

        [WritableValue, ORMField("security_answer")]
        private string securityAnswer;

        [WritableValue, ORMField("security_question2")]
        private string securityQuestion2;

        [WritableValue, ORMField("security_answer2")]
        private string securityAnswer2;

        [WritableValue, ORMField("security_question3")]
        private string securityQuestion3;

        [WritableValue, ORMField("security_answer3")]
        private string securityAnswer3;

        /// <summary>
        /// Addresses this account may log in from, in the notation of the system allow list;
        /// empty means the system lists decide.
        /// </summary>
        [WritableValue, ORMField("allowed_ip_addresses")]
        private string allowedIPAddresses;

        /// <summary>
        /// Own rights of the account, joined on account_id; Rights reads and replaces them, and
        /// GetUserRights looks here before any group.
        /// </summary>
        private ORMOneToManyRelationship<AbstractModuleRights> rights = new ORMOneToManyRelationship<AbstractModuleRights>("account_id", true) { CascadingDelete = true, DeleteOrphans = true };

        /// <summary>
        /// Impersonation grants, joined on account_id; the methods below always replace Items with
        /// a new array rather than changing it in place.
        /// </summary>
        private ORMOneToManyRelationship<AllowedAccountImpersonations> allowedImpersonations = new ORMOneToManyRelationship<AllowedAccountImpersonations>("account_id", false) { CascadingDelete = true, DeleteOrphans = true };

        /// <summary>
        /// Membership rows in account_group_join; SetGroups writes Items, while reads go through
        /// the cached query in GetGroupIdsForAccount rather than this relationship.
        /// </summary>
        private ORMManyToManyRelationship<Group> groups = new ORMManyToManyRelationship<Group>(ACCOUNT_GROUP_JOIN_TABLE, "account_id", "group_id");

        [DataMember]
        [PropertyHidden]
        public string AccountID
        {
            get { return accountID; }
            set { accountID = value; }
        }

        [DataMember]
        public string EmailAddress
        {
            get { return emailAddress; }
            set { emailAddress = value; }
        }

        [DataMember]
        public string FirstName
        {
            get { return firstName; }
            set { firstName = value; }
        }

        [DataMember]
        public string MiddleInitial
        {
            get { return middleInitial; }
            set { middleInitial = value; }
        }

        [DataMember]
        public string LastName
        {
            get { return lastName; }
            set { lastName = value; }
        }

        [DataMember]
        public string JobTitle
        {
            get { return jobTitle; }
            set { jobTitle = value; }
        }

        [DataMember]
        public string EmployeeID
        {
            get { return employeeID; }
            set { employeeID = value; }
        }

        [DataMember]
        public string Department
        {
            get { return department; }
            set { department = value; }
        }

        [DataMember]
        public string Company
        {
            get { return company; }
            set { company = value; }
        }

        [DataMember]
        public string UserIdentifier
        {
            get { return userIdentifier; }
            set { userIdentifier = value; }
        }

        [DataMember]
        public string IdentityProviderID
        {
            get { return identityProviderID; }
            set { identityProviderID = value; }
        }

        [DataMember]
        public string AccountPictureID
        {
            get { return accountPictureID; }
            set { accountPictureID = value; }
        }

        [DataMember]
        public string HomeFolderID
        {
            get { return homeFolderID; }
            set { homeFolderID = value; }
        }

        [DataMember]
        public string DefaultFolderId
        {
            get { return defaultFolderId; }
            set { defaultFolderId = value; }
        }

        [DataMember]
        public string LanguageName
        {
            get { return languageName; }
            set { languageName = value; }
        }

        [DataMember]
        public string UserCulture
        {
            get { return userCulture; }
            set { userCulture = value; }
        }

        [DataMember]
        public string TimezoneName
        {
            get { return timezoneName; }
            set { timezoneName = value; }
        }

        [DataMember]
        public long LastUSN
        {
            get { return lastUSN; }
            set { lastUSN = value; }
        }

        [DataMember]
        public UserAuthenticationType AuthenticationType
        {
            get { return authenticationType; }
            set { authenticationType = value; }
        }

        [DataMember]
        public AccountType UserType
        {
            get { return userType; }
            set { userType = value; }
        }

        [DataMember]
        public bool IsActive
        {
            get { return isActive; }
            set { isActive = value; }
        }

        [DataMember]
        public bool IsConfirmed
        {
            get { return isConfirmed; }
            set { isConfirmed = value; }
        }

        [DataMember]
        public bool NeverExpires
        {
            get { return neverExpires; }
            set { neverExpires = value; }
        }

        [DataMember]
        public bool ShowHints
        {
            get { return showHints; }
            set { showHints = value; }
        }

        [DataMember]
        public bool CanUsePortal
        {
            get { return canUsePortal; }
            set { canUsePortal = value; }
        }

        [DataMember]
        public bool MustChangePasswordOnNextLogin
        {
            get { return mustChangePasswordOnNextLogin; }
            set { mustChangePasswordOnNextLogin = value; }
        }

        [DataMember]
        public int NumberOfAttempts
        {
            get { return numberOfAttempts; }
            set { numberOfAttempts = value; }
        }

        [DataMember]
        public DateTime LastPasswordResetDate
        {
            get { return lastPasswordResetDate; }
            set { lastPasswordResetDate = value; }
        }

        [DataMember]
        public DateTime FirstLoginDate
        {
            get { return firstLoginDate; }
            set { firstLoginDate = value; }
        }

        [DataMember]
        public DateTime LastLoginDate
        {
            get { return lastLoginDate; }
            set { lastLoginDate = value; }
        }

        [DataMember]
        public string SecurityQuestion
        {
            get { return securityQuestion; }
            set { securityQuestion = value; }
        }

        [DataMember]
        public string SecurityAnswer
        {
            get { return securityAnswer; }
            set { securityAnswer = value; }
        }

        [DataMember]
        public string SecurityQuestion2
        {
            get { return securityQuestion2; }
            set { securityQuestion2 = value; }
        }

        [DataMember]
        public string SecurityAnswer2
        {
            get { return securityAnswer2; }
            set { securityAnswer2 = value; }
        }

        [DataMember]
        public string SecurityQuestion3
        {
            get { return securityQuestion3; }
            set { securityQuestion3 = value; }
        }

        [DataMember]
        public string SecurityAnswer3
        {
            get { return securityAnswer3; }
            set { securityAnswer3 = value; }
        }

        [DataMember]
        public string AllowedIPAddresses
        {
            get { return allowedIPAddresses; }
            set { allowedIPAddresses = value; }
        }

        /// <summary>
        /// The account's allowed addresses as a list; null when the account has none.
        /// </summary>
        public TorveNor.Utilities.IPList AllowedIPList
        {
            // Parses the text on every get into a fresh IPList, so a caller holding an earlier
            // list doesn't see later changes to AllowedIPAddresses.
            get { return string.IsNullOrEmpty(allowedIPAddresses) ? null : TorveNor.Utilities.IPVerifier.ProcessIPList(allowedIPAddresses, new TorveNor.Utilities.IPList()); }
        }

        /// <summary>
        /// First letters of the first, middle and last name.
        /// </summary>
        public string Initials
        {
            get
            {
                StringBuilder sb = new StringBuilder();
                // Null or empty parts are skipped and only the first character of each is used;
                // example: "mary", null, "o'neil" gives "MO".
                foreach (string part in new[] { FirstName, MiddleInitial, LastName })
                {
                    if (!string.IsNullOrEmpty(part))
                    {
                        sb.Append(char.ToUpperInvariant(part[0]));
                    }
                }
                return sb.ToString();
            }
        }

        public byte[] PasswordHash
        {
            get { return passwordHash; }
        }

        [DataMember]
        public AbstractModuleRights[] Rights
        {
            // Items may be null; GetUserRights treats null as no rights.
            get { return rights.Items; }
            set { rights.Items = value; }
        }

        [DataMember]
        public AllowedAccountImpersonations[] AllowedImpersonations
        {
            get { return allowedImpersonations.Items; }
            set { allowedImpersonations.Items = value; }
        }

        #region Password

        /// <summary>
        /// Stores the SHA-256 hash of the given clear-text password and restarts the count of failed
        /// attempts.
        /// </summary>
        public void SetPassword(string password, bool plainText = false)
        {
            // The hash is computed first, so if hashing throws, none of the fields below change.
            passwordHash = HashPassword(password);
            // Kept in memory only, so that GetPassword can hand it back on this instance.
            clearTextPassword = password;
            LastPasswordResetDate = DateTime.UtcNow;
            NumberOfAttempts = 0;
        }

        /// <summary>
        /// Takes a hash made by SetPassword on another instance.
        /// </summary>
        public void SetPasswordHash(byte[] hash)
        {
            // The array is kept as given; CheckPassword compares it with HashPassword output, so
            // it must be in that byte form to ever match.
            passwordHash = hash;
        }

        /// <summary>
        /// The clear text last given to SetPassword on the account's instance. Only the hash is
        /// stored, so an account read back from the database gives null.
        /// </summary>
        public string GetPassword(Account account)
        {
            // Reads the field of the given instance, not of this one; a null account gives null.
            return account?.clearTextPassword;
        }

        public bool CheckPassword(string password)
        {
            // An account with no hash yet, or a null password, never matches.
            if (passwordHash == null || password == null)
            {
                return false;
            }
            // SequenceEqual compares the length and then every byte in order.
            return passwordHash.SequenceEqual(HashPassword(password));
        }

        private static byte[] HashPassword(string password)
        {
            // Null is hashed as the empty string; the utility's Base64 text is decoded, so the
            // hash is kept and compared as bytes, and a result that isn't valid Base64 makes
            // Convert throw FormatException.
            return Convert.FromBase64String(PasswordUtilities.GeneratePasswordHash(password ?? string.Empty));
        }

        #endregion

        public bool IsSSOAccount()
        {
            // Example: Password and ActiveDirectory give false, and any other authentication type
            // gives true.
            return AuthenticationType != UserAuthenticationType.Password && AuthenticationType != UserAuthenticationType.ActiveDirectory;
        }

        public TimeZoneInfo GetUserTimeZone()
        {
            // An unset name goes straight to the server's local zone without a lookup.
            if (!string.IsNullOrEmpty(TimezoneName))
            {
                try
                {
                    // An id unknown to the host, or one with corrupt zone data, falls through to
                    // the local zone instead of throwing.
                    return TimeZoneInfo.FindSystemTimeZoneById(TimezoneName);
                }
                catch (TimeZoneNotFoundException)
                {
                }
                catch (InvalidTimeZoneException)
                {
                }
            }
            return TimeZoneInfo.Local;
        }

        /// <summary>
        /// True when some allowed impersonation names the given account and is in force now.
        /// </summary>
        public bool? CanBeImpersonatedFrom(string accountId)
        {
            // Read once so that every grant is judged at the same instant; stored dates are
            // compared with UTC time.
            DateTime now = DateTime.UtcNow;
            // A grant counts when it names accountId and either never expires or now lies within
            // its dates. Both ends are inclusive, and a missing start or end leaves that side
            // open. Example: a start of yesterday with no end gives true, while an end an hour ago
            // gives false. A null list gives false.
            return (AllowedImpersonations ?? new AllowedAccountImpersonations[0]).Any(i => i != null
                && i.AllowedImpresionatonFromAccountID == accountId
                && (i.NeverExpires
                    || ((!i.ImpersonationStartDate.HasValue || i.ImpersonationStartDate.Value <= now)
                        && (!i.ImpersonationEndDate.HasValue || i.ImpersonationEndDate.Value >= now))));
        }

        /// <summary>
        /// Lets the given account (id or email) impersonate this one, from startDate to endDate when
        /// given; the change is kept when the account is stored.
        /// </summary>
        public void AddImpersontationAccount(string accountId, DateTime? startDate = null, DateTime? endDate = null)
        {
            AllowedAccountImpersonations allowed = new AllowedAccountImpersonations
            {
                AllowedImpresionatonFromAccountEmail = accountId,
                ImpersonationStartDate = startDate,
                ImpersonationEndDate = endDate
            };
            // Appends to the current list, or to an empty one when that is null; an existing grant
            // for the same account is kept and a second one is added.
            AllowedImpersonations = (AllowedImpersonations ?? new AllowedAccountImpersonations[0]).Concat(new[] { allowed }).ToArray();
        }

        /// <summary>
        /// Takes back every impersonation of this account allowed to the given account.
        /// </summary>
        public void RemoveImpersonationAccount(string accountId)
        {
            // Keeps every grant naming another account; null entries are dropped as well.
            AllowedImpersonations = (AllowedImpersonations ?? new AllowedAccountImpersonations[0])
                .Where(i => i != null && i.AllowedImpresionatonFromAccountID != accountId).ToArray();
        }

        #region Groups and rights

        public Group[] GetGroupsForCurrentAccount()
        {
            // Includes linked groups and uses the cached ids.
            return GetGroupsForAccount(AccountID, true);
        }

        public void SetGroups(Group[] accountGroups)
        {
            // Null clears the groups.
            groups.Items = accountGroups ?? new Group[0];
            // Clears the cached ids of all accounts. The cache reads the join table, so the new
            // groups appear there once the account is stored, and AfterSave clears the cache again
            // at that point.
            ClearUserCaches();
        }

        public bool BelongsToGroup(Group group)
        {
            // A null group is never a member; membership through a group link counts too.
            return group != null && GetGroupIdsForAccount(AccountID, true).Contains(group.GroupId);
        }

        public bool IsAdministrator()
        {
            // The system account id is checked first, so that account is an administrator without
            // any query.
            return AccountID == SystemAccountID || GetGroupIdsForAccount(AccountID, true).Contains(ADMINISTRATORS_GROUP_ID);
        }

        /// <summary>
        /// The account's own right of type T, else (with includeGroupRights) the first one of its
        /// groups; null when none has it.
        /// </summary>
        public T GetUserRights<T>(bool includeGroupRights = true) where T : AbstractModuleRights
        {
            // OfType matches T and its subclasses; the first own right found wins over any
            // group's.
            T right = (Rights ?? new AbstractModuleRights[0]).OfType<T>().FirstOrDefault();
            // With includeGroupRights false, only the account's own rights are searched.
            if (right != null || !includeGroupRights)
            {
                return right;
            }
            // Groups are tried in the order the fetch returns them, linked groups included; the
            // first group holding a T wins.
            foreach (Group g in GetGroupsForCurrentAccount())
            {
                right = (g.Rights ?? new AbstractModuleRights[0]).OfType<T>().FirstOrDefault();
                if (right != null)
                {
                    return right;
                }
            }
            return null;
        }

        /// <summary>
        /// The account's own rights instance of exactly this type; with includeGroupRights, else
        /// the one of the first of its groups that holds it. Null when none has it.
        /// </summary>
        public AbstractModuleRights GetUserRights(Type moduleRightsType, bool includeGroupRights = true)
        {
            // Unlike the generic overload, this needs the exact runtime type, so a subclass of
            // moduleRightsType doesn't match.
            AbstractModuleRights right = (Rights ?? new AbstractModuleRights[0]).FirstOrDefault(r => r != null && r.GetType() == moduleRightsType);
            if (right != null || !includeGroupRights)
            {
                return right;
            }
            foreach (Group g in GetGroupsForCurrentAccount())
            {
                // Each group is asked through GetGroupRights, and the first non-null answer is
                // returned.
                right = g.GetGroupRights(moduleRightsType);
                if (right != null)
                {
                    return right;
                }
            }
            return null;
        }

        /// <summary>
        /// The groups the account is in; with includeLinkedGroups also the groups those publish to
        /// through group links.
        /// </summary>
        public static Group[] GetGroupsForAccount(string accountId, bool includeLinkedGroups)
        {
            string[] ids = GetGroupIdsForAccount(accountId, includeLinkedGroups);
            // No ids means no fetch is run.
            if (ids.Length == 0)
            {
                return new Group[0];
            }
            // A null fetch result gives an empty array.
            return new ORM<Group>().Fetch(ids) ?? new Group[0];
        }

        private static string[] GetGroupIdsForAccount(string accountId, bool includeLinkedGroups)
        {
            // Empty or null ids are not cached and give no groups.
            if (string.IsNullOrEmpty(accountId))
            {
                return new string[0];
            }
            // The flag is part of the key because the lists with and without linked groups differ;
            // example key: "abc|True".
            string key = accountId + "|" + includeLinkedGroups;
            // The factory runs only on a miss; until the next clear, later calls get the stored
            // array, so memberships changed elsewhere aren't seen.
            return groupIdsByAccount.GetOrAdd(key, k =>
            {
                List<string> ids = new List<string>();
                var result = new DynamicORM().RunQuery(new SimpleSelectStatement(ACCOUNT_GROUP_JOIN_TABLE,
                    new AbstractWhereSet[] { new AndWhereSet(new WhereCondition[] { new FieldWhereCondition("account_id", QueryMatchType.Equals, accountId) { FieldConverter = new KeyFieldConverter() } }) },
                    new List<string>(new string[] { "group_id" })));
                if (result != null && result.Tables.Count > 0)
                {
                    foreach (System.Data.DataRow r in result.Tables[0].Rows)
                    {
                        // Rows whose group_id is null are skipped.
                        if (!r.IsNull("group_id"))
                        {
                            ids.Add(r["group_id"].ToString());
                        }
                    }
                }
                if (includeLinkedGroups)
                {
                    // Loops over a copy because AddRange grows ids. Only the account's direct
                    // groups are expanded, so links of a link target are not followed.
                    foreach (string groupId in ids.ToArray())
                    {
                        ids.AddRange(GroupLinkXref.TargetGroupIds(groupId));
                    }
                }
                // Removes ids found both directly and through a link; example: direct groups A and
                // B, with A linking to B, give A, B.
                return ids.Distinct().ToArray();
            });
        }

        /// <summary>
        /// Takes the account out of the group.
        /// </summary>
        public static void RemoveAccountGroupJoin(string accountId, string groupId)
        {
            // Deletes the join row directly, without loading the account or its groups
            // relationship.
            DeleteStatement delete = new DeleteStatement()
            {
                TableName = ACCOUNT_GROUP_JOIN_TABLE
            };
            // Both conditions must hold, so only this account's row for this group is deleted.
            delete.WhereSets.Add(new AndWhereSet(new WhereCondition[]
            {
                new FieldWhereCondition("account_id", QueryMatchType.Equals, accountId) { FieldConverter = new KeyFieldConverter() },
                new FieldWhereCondition("group_id", QueryMatchType.Equals, groupId) { FieldConverter = new KeyFieldConverter() }
            }));
            new DynamicORM().RunUpdateQuery(delete);
            // Without this, the cached ids would still list the removed group.
            ClearUserCaches();
        }

        /// <summary>
        /// Forgets the group memberships read so far, so that they are read again.
        /// </summary>
        public static void ClearUserCaches()
        {
            // Clears the entries of every account, not just one.
            groupIdsByAccount.Clear();
        }

        #endregion

        public override void AfterSave()
        {
            base.AfterSave();
            // Runs after the base save so that the next lookup reads the stored join rows.
            ClearUserCaches();
        }
    }
}
