/*
 * User entity that can be filled in two ways: from a DirectoryEntry bound to one object, or from a
 * SearchResult whose loaded attributes were chosen by
 * ActiveDirectoryUserMethods.SetupSearcherPropertiesForUser. Every attribute is kept as a string,
 * so numbers, flags and timestamps are left for callers to parse. The entry constructor fills
 * fewer fields than the search constructor and skips the base constructor, so Path and SN stay
 * null there. GetAllUsersInGroup uses the entry constructor for each member, while the search
 * methods use the result constructor.
 */
using System.DirectoryServices;
using System.Runtime.Serialization;

namespace ActiveDirectory
{
    [DataContract]
    public class ADUser : ADEntity
    {
        /// <summary>
        /// These three are plain data members; CreateUser in ActiveDirectoryUserSteps reads
        /// TelephoneNumber and Email from the object it is given.
        /// </summary>
        [DataMember] public string TelephoneNumber { get; set; }
        [DataMember] public string Email { get; set; }
        [DataMember] public string UID { get; set; }

        public ADUser() { }
        /// <summary>
        /// Each read goes through TryGetProperty, so a missing attribute leaves its field null
        /// instead of throwing. DN comes from distinguishedname here because the base constructor,
        /// which would set it from a path, is not called.
        /// </summary>
        public ADUser(DirectoryEntry entry)
        {
            this.SAMAccountName = TryGetProperty(entry, "samaccountname");
            this.Email = TryGetProperty(entry, "mail");
            this.Name = TryGetProperty(entry, "givenname");
            this.CN = TryGetProperty(entry, "cn");
            this.WhenCreated = TryGetProperty(entry, "whencreated");
            this.BadPwdCount = TryGetProperty(entry, "badpwdcount");
            this.DisplayName = TryGetProperty(entry, "displayname");
            this.SAMAccountType = TryGetProperty(entry, "samaccounttype");
            this.CountryCode = TryGetProperty(entry, "countrycode");
            this.WhenChanged = TryGetProperty(entry, "whenchanged");
            this.LogonCount = TryGetProperty(entry, "logoncount");
            this.PrimaryGroupId = TryGetProperty(entry, "primarygroupid");
            this.ObjectCategory = TryGetProperty(entry, "objectcategory");
            this.UserPrincipalName = TryGetProperty(entry, "userprincipalname");
            // useraccountcontrol is the flag word that Enable and Disable change; bit 0x2 set
            // means the account is disabled.
            this.UserAccountControl = TryGetProperty(entry, "useraccountcontrol");
            this.DN = TryGetProperty(entry, "distinguishedname");
        }

        /// <summary>
        /// Returns null for a null entry, an empty attribute name, or an attribute with no value.
        /// Otherwise it returns the value's ToString, so a numeric attribute such as a logon count
        /// arrives as its decimal text.
        /// </summary>
        private string TryGetProperty(DirectoryEntry entry, string propertyName)
        {
            if (entry != null && !string.IsNullOrEmpty(propertyName))
            {
                PropertyValueCollection foundEntries = entry.Properties[propertyName];
                if(foundEntries != null && foundEntries.Value != null)
                {
                    return foundEntries.Value.ToString();
                }
            }

            return null;
        }

        /// <summary>
        /// The base constructor runs first and sets Path, DN, Name and SN. This body then
        /// overwrites Name with givenname and DN with distinguishedname, so Name holds the given
        /// name rather than the name attribute.
        /// </summary>
        public ADUser(SearchResult adSearchResult)
            : base(adSearchResult)
        {
            this.Name = ActiveDirectoryMethods.GetPropertyFromSearchResult(adSearchResult, "givenname");
            this.SAMAccountName = ActiveDirectoryMethods.GetPropertyFromSearchResult(adSearchResult, "samaccountname");
            this.CN = ActiveDirectoryMethods.GetPropertyFromSearchResult(adSearchResult, "cn");
            // pwdlastset, lastlogon, badpasswordtime, accountexpires and lastlogoff are stored as
            // whatever text GetPropertyFromSearchResult produces. If that text is a 64-bit file
            // time, it can be parsed and passed to
            // ActiveDirectorySteps.ConvertActiveDirectoryUTCTimeToDateTime.
            this.PwdLastSet = ActiveDirectoryMethods.GetPropertyFromSearchResult(adSearchResult, "pwdlastset");
            this.WhenCreated = ActiveDirectoryMethods.GetPropertyFromSearchResult(adSearchResult, "whencreated");
            this.BadPwdCount = ActiveDirectoryMethods.GetPropertyFromSearchResult(adSearchResult, "badpwdcount");
            this.DisplayName = ActiveDirectoryMethods.GetPropertyFromSearchResult(adSearchResult, "displayname");
            this.LastLogon = ActiveDirectoryMethods.GetPropertyFromSearchResult(adSearchResult, "lastlogon");
            this.SAMAccountType = ActiveDirectoryMethods.GetPropertyFromSearchResult(adSearchResult, "samaccounttype");
            this.CountryCode = ActiveDirectoryMethods.GetPropertyFromSearchResult(adSearchResult, "countrycode");
            // objectguid and objectsid are binary directory attributes, so their string form here
            // depends entirely on GetPropertyFromSearchResult.
            this.ObjectGuid = ActiveDirectoryMethods.GetPropertyFromSearchResult(adSearchResult, "objectguid");
            this.USNChanged = ActiveDirectoryMethods.GetPropertyFromSearchResult(adSearchResult, "usnchanged");
            this.WhenChanged = ActiveDirectoryMethods.GetPropertyFromSearchResult(adSearchResult, "whenchanged");
            this.ObjectSID = ActiveDirectoryMethods.GetPropertyFromSearchResult(adSearchResult, "objectsid");
            this.LogonCount = ActiveDirectoryMethods.GetPropertyFromSearchResult(adSearchResult, "logoncount");
            this.BadPasswordTime = ActiveDirectoryMethods.GetPropertyFromSearchResult(adSearchResult, "badpasswordtime");
            this.AccountExpires = ActiveDirectoryMethods.GetPropertyFromSearchResult(adSearchResult, "accountexpires");
            this.PrimaryGroupId = ActiveDirectoryMethods.GetPropertyFromSearchResult(adSearchResult, "primarygroupid");
            this.ObjectCategory = ActiveDirectoryMethods.GetPropertyFromSearchResult(adSearchResult, "objectcategory");
            this.UserPrincipalName = ActiveDirectoryMethods.GetPropertyFromSearchResult(adSearchResult, "userprincipalname");
            this.UserAccountControl = ActiveDirectoryMethods.GetPropertyFromSearchResult(adSearchResult, "useraccountcontrol");
            this.DN = ActiveDirectoryMethods.GetPropertyFromSearchResult(adSearchResult, "distinguishedname");
            this.ObjectClass = ActiveDirectoryMethods.GetPropertyFromSearchResult(adSearchResult, "objectclass");
            this.USNCreated = ActiveDirectoryMethods.GetPropertyFromSearchResult(adSearchResult, "usncreated");
            this.ADSPath = ActiveDirectoryMethods.GetPropertyFromSearchResult(adSearchResult, "adspath");
            this.LastLogoff = ActiveDirectoryMethods.GetPropertyFromSearchResult(adSearchResult, "lastlogoff");
            this.InstanceType = ActiveDirectoryMethods.GetPropertyFromSearchResult(adSearchResult, "instancetype");
            this.CodePage = ActiveDirectoryMethods.GetPropertyFromSearchResult(adSearchResult, "codepage");


        }
        /// <summary>
        /// Each member is filled by the constructors above from the lowercase attribute name shown
        /// there. Adding one needs an assignment and, for the search constructor, an entry in
        /// SetupSearcherPropertiesForUser, or the attribute is not loaded.
        /// </summary>
        [DataMember] public string SAMAccountName { get; set; }
        [DataMember] public string PwdLastSet { get; set; }
        [DataMember] public string WhenCreated { get; set; }
        [DataMember] public string BadPwdCount { get; set; }
        [DataMember] public string DisplayName { get; set; }
        [DataMember] public string LastLogon { get; set; }
        [DataMember] public string SAMAccountType { get; set; }
        [DataMember] public string CountryCode { get; set; }
        [DataMember] public string ObjectGuid { get; set; }
        [DataMember] public string USNChanged { get; set; }
        [DataMember] public string WhenChanged { get; set; }
        [DataMember] public string ObjectSID { get; set; }
        [DataMember] public string LogonCount { get; set; }
        [DataMember] public string BadPasswordTime { get; set; }
        [DataMember] public string AccountExpires { get; set; }
        [DataMember] public string PrimaryGroupId { get; set; }
        [DataMember] public string ObjectCategory { get; set; }
        [DataMember] public string UserPrincipalName { get; set; }
        [DataMember] public string UserAccountControl { get; set; }
        [DataMember] public string ObjectClass { get; set; }
        [DataMember] public string USNCreated { get; set; }
        [DataMember] public string ADSPath { get; set; }
        [DataMember] public string LastLogoff { get; set; }
        [DataMember] public string InstanceType { get; set; }
        [DataMember] public string CodePage { get; set; }

    }
}
