/*
 * Flattens a directory user into string properties for serialization, built from either a bound
 * DirectoryEntry or a search result. The entry path reads a smaller set of attributes through
 * TryGetProperty and does not call the base search-result constructor, so Path and SN stay null.
 * The search-result path expects the searcher to have loaded the attributes listed in
 * SetupSearcherPropertiesForUser, and it overwrites the base's Name and DN with givenname and
 * distinguishedname. All values are kept as strings, so timestamps and flag fields are left for
 * callers to parse.
 */
using System.DirectoryServices;
using System.Runtime.Serialization;

namespace ActiveDirectory
{
    [DataContract]
    public class ADUser : ADEntity
    {
        public ADUser() 
        { 
        }
        /// <summary>
        /// GetAllUsersInGroup uses this constructor, building each entry from a member DN. A
        /// missing attribute yields null here, but if the entry cannot bind, the first property
        /// read throws.
        /// </summary>
        public ADUser(DirectoryEntry entry) 
        {
            SAMAccountName = TryGetProperty(entry, "samaccountname");
            Email = TryGetProperty(entry, "mail");
            // Name is the given name here, as in the search-result constructor, not the name
            // attribute.
            Name = TryGetProperty(entry, "givenname");
            CN = TryGetProperty(entry, "cn");
            WhenCreated = TryGetProperty(entry, "whencreated");
            BadPwdCount = TryGetProperty(entry, "badpwdcount");
            DisplayName = TryGetProperty(entry, "displayname");
            SAMAccountType = TryGetProperty(entry, "samaccounttype");
            CountryCode = TryGetProperty(entry, "countrycode");
            WhenChanged = TryGetProperty(entry, "whenchanged");
            LogonCount = TryGetProperty(entry, "logoncount");
            PrimaryGroupId = TryGetProperty(entry, "primarygroupid");
            ObjectCategory = TryGetProperty(entry, "objectcategory");
            UserPrincipalName = TryGetProperty(entry, "userprincipalname");
            UserAccountControl = TryGetProperty(entry, "useraccountcontrol");
            DN = TryGetProperty(entry, "distinguishedname");
        }

        /// <summary>
        /// Returns null for a null entry, an empty property name or an absent value, and otherwise
        /// the value's ToString. PropertyValueCollection.Value is null when the attribute has no
        /// values, so an unset mail attribute leaves Email null.
        /// </summary>
        private string TryGetProperty(DirectoryEntry entry, string propertyName)
        {
            if (entry == null || string.IsNullOrEmpty(propertyName))
                return null;
            var prop = entry.Properties[propertyName];
            if (prop == null)
                return null;
            var val = prop.Value;
            if (val == null)
                return null;
            return val.ToString();
        }

        /// <summary>
        /// The base constructor runs first and sets Path, DN, Name and SN; the assignments below
        /// then replace Name and DN.
        /// </summary>
        public ADUser(SearchResult adSearchResult) : base(adSearchResult)
        {
            // Every attribute read in this constructor has a matching entry in
            // SetupSearcherPropertiesForUser, so adding a field means adding its name in both
            // places.
            this.Name = ActiveDirectoryMethods.GetPropertyFromSearchResult(adSearchResult, "givenname");
            this.SAMAccountName = ActiveDirectoryMethods.GetPropertyFromSearchResult(adSearchResult, "samaccountname");
            this.CN = ActiveDirectoryMethods.GetPropertyFromSearchResult(adSearchResult, "cn");
            // Time attributes such as pwdlastset, lastlogon and accountexpires are copied as text;
            // ConvertActiveDirectoryUTCTimeToDateTime turns a file-time long into a DateTime once
            // a caller has parsed one.
            this.PwdLastSet = ActiveDirectoryMethods.GetPropertyFromSearchResult(adSearchResult, "pwdlastset");
            this.WhenCreated = ActiveDirectoryMethods.GetPropertyFromSearchResult(adSearchResult, "whencreated");
            this.BadPwdCount = ActiveDirectoryMethods.GetPropertyFromSearchResult(adSearchResult, "badpwdcount");
            this.DisplayName = ActiveDirectoryMethods.GetPropertyFromSearchResult(adSearchResult, "displayname");
            this.LastLogon = ActiveDirectoryMethods.GetPropertyFromSearchResult(adSearchResult, "lastlogon");
            this.SAMAccountType = ActiveDirectoryMethods.GetPropertyFromSearchResult(adSearchResult, "samaccounttype");
            this.CountryCode = ActiveDirectoryMethods.GetPropertyFromSearchResult(adSearchResult, "countrycode");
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
            // Replaces the base's LDAP path with the plain distinguished name.
            this.DN = ActiveDirectoryMethods.GetPropertyFromSearchResult(adSearchResult, "distinguishedname");
            this.ObjectClass = ActiveDirectoryMethods.GetPropertyFromSearchResult(adSearchResult, "objectclass");
            this.USNCreated = ActiveDirectoryMethods.GetPropertyFromSearchResult(adSearchResult, "usncreated");
            this.ADSPath = ActiveDirectoryMethods.GetPropertyFromSearchResult(adSearchResult, "adspath");
            this.LastLogoff = ActiveDirectoryMethods.GetPropertyFromSearchResult(adSearchResult, "lastlogoff");
            this.InstanceType = ActiveDirectoryMethods.GetPropertyFromSearchResult(adSearchResult, "instancetype");
            this.CodePage = ActiveDirectoryMethods.GetPropertyFromSearchResult(adSearchResult, "codepage");
            this.Email = ActiveDirectoryMethods.GetPropertyFromSearchResult(adSearchResult, "mail");
            this.Description = ActiveDirectoryMethods.GetPropertyFromSearchResult(adSearchResult, "description");
            this.TelephoneNumber = ActiveDirectoryMethods.GetPropertyFromSearchResult(adSearchResult, "telephoneNumber");
            this.UID = ActiveDirectoryMethods.GetPropertyFromSearchResult(adSearchResult, "uid");
        }

        /// <summary>
        /// Properties that the DirectoryEntry constructor does not assign stay null on that path,
        /// for example PwdLastSet, LastLogon and ObjectGuid.
        /// </summary>
        [DataMember]
        public string SAMAccountName { set; get; }

        [DataMember]
        public string PwdLastSet { set; get; }

        [DataMember]
        public string WhenCreated { set; get; }

        [DataMember]
        public string BadPwdCount { set; get; }

        [DataMember]
        public string DisplayName { set; get; }

        [DataMember]
        public string LastLogon { set; get; }
       
        [DataMember]
        public string SAMAccountType { set; get; }

        [DataMember]
        public string CountryCode { set; get; }

        [DataMember]
        public string ObjectGuid { set; get; }

        [DataMember]
        public string USNChanged { set; get; }

        [DataMember]
        public string WhenChanged { set; get; }

        [DataMember]
        public string ObjectSID { set; get; }

        [DataMember]
        public string LogonCount { set; get; }

        [DataMember]
        public string BadPasswordTime { set; get; }

        [DataMember]
        public string AccountExpires { set; get; }

        [DataMember]
        public string PrimaryGroupId { set; get; }

        [DataMember]
        public string ObjectCategory { set; get; }
        
        [DataMember]
        public string UserPrincipalName { set; get; }

        /// <summary>
        /// Holds the userAccountControl flags as text; bit 0x2 is the disabled flag that
        /// ActiveDirectoryUserMethods.Enable and Disable toggle.
        /// </summary>
        [DataMember]
        public string UserAccountControl { set; get; }

        [DataMember]
        public string ObjectClass { set; get; }

        [DataMember]
        public string USNCreated { set; get; }

        [DataMember]
        public string ADSPath { set; get; }

        [DataMember]
        public string LastLogoff { set; get; }

        [DataMember]
        public string InstanceType { set; get; }

        [DataMember]
        public string CodePage { set; get; }
        [DataMember]
        public string TelephoneNumber { get; set; }
        /// <summary>
        /// Filled from the mail attribute; CreateUser copies it to the new account's email address.
        /// </summary>
        [DataMember]
        public string Email { get; set; }
        [DataMember]
        public string UID { get; set; }
    }
}
