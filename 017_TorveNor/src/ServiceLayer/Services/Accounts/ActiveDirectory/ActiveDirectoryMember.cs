/*
 * Builds a serializable account record from one System.DirectoryServices search result, reading
 * Active Directory attribute names and falling back to LDAP ones such as entryDN, uid and
 * modifyTimestamp. The main constructor always reads identity, distinguished name and change-stamp
 * attributes. Contact, organisation and membership attributes are read only when loadAllProperties
 * is true. Once DistinguishedName is set, CalculatePath derives Path from it, and
 * AddMembersFromPropertyToList reduces each member DN to its first CN value. ActiveDirectoryUser
 * only adds a constructor that always loads all properties.
 */
using TorveNor.ServiceLayer.Services.Accounts.ActiveDirectory.ADSearchDataTypes;
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.DirectoryServices;
using System.Linq;
using System.Runtime.Serialization;
using System.Security.Principal;
using System.Text;
using System.Text.RegularExpressions;

namespace TorveNor.ServiceLayer.Services.Accounts.ActiveDirectory
{

    /// <summary>
    /// Only properties marked DataMember are part of the data contract, so DataContractSerializer
    /// leaves out the static PropertiesToLoad and the write-only AdditionalAttributeNames.
    /// </summary>
    [DataContract]
    public class ActiveDirectoryMember
    {

        /// <summary>
        /// Starts as an empty array rather than null; only the AdditionalAttributeNames setter
        /// replaces it.
        /// </summary>
        private string[] _additionalAttributeNames = new string[0];

        /// <summary>
        /// Leaves every property at its default: strings and arrays null, numbers 0, dates
        /// DateTime.MinValue.
        /// </summary>
        public ActiveDirectoryMember()
        {
        }

        /// <summary>
        /// Static, so one collection is shared by every instance; no constructor here reads or sets
        /// it.
        /// </summary>
        [System.DirectoryServices.DSDescriptionAttribute("DSPropertiesToLoad")]
        public static StringCollection PropertiesToLoad { get; set; }

        /// <summary>
        /// Delegates with loadAllProperties set to true, so every optional attribute is read and
        /// group ids are looked up when a server is given.
        /// </summary>
        public ActiveDirectoryMember(ResultPropertyCollection Collection, PortableActiveDirectoryServerRegistation serverForGroupIds) :this(Collection, serverForGroupIds, true)
        {
        }

        /// <summary>
        /// Each attribute is read only if present, and almost all single-valued ones take element
        /// [0] and are cast with "as". A value of another type therefore leaves the property null
        /// instead of throwing. Properties for absent attributes keep their defaults.
        /// </summary>
        public ActiveDirectoryMember(ResultPropertyCollection Collection, PortableActiveDirectoryServerRegistation serverForGroupIds, bool loadAllProperties)
        {

            if (Collection.Contains("userAccountControl"))
            {
                // Unboxes to int?, so a boxed int is kept and a null value becomes 0. A value of
                // another boxed type throws InvalidCastException.
                AccountControl = ((int?) Collection["userAccountControl"][0]).GetValueOrDefault();
                // Tests bit 0x0002 of the flags. For example, 514 & 2 = 2 marks the account
                // disabled, while 512 & 2 = 0 leaves it enabled.
                AccountIsDisabled = (AccountControl & 0x0002) != 0;
            }

            // Name comes from "Name" when that attribute exists, even if its value is not a
            // string; only when it is absent does "cn" act as the fallback.
            if (Collection.Contains("Name"))
            {
                Name = Collection["Name"][0] as string;
            }
            else if(Collection.Contains("cn"))
            {
                Name = Collection["cn"][0] as string;
            }

            if (Collection.Contains("objectGuid"))
            {
                // new Guid(byte[]) needs exactly 16 bytes and throws ArgumentException otherwise;
                // a non-byte[] value is skipped by the null check.
                byte[] bufferValue = Collection["objectGuid"][0] as byte[];
                if (bufferValue != null)
                {
                    // This is a string representation of the GUID. The string representation
                    // is the safest, because a binary representation may or may not match
                    // the database which is set up as case insensitive by default.
                    ObjectId = new Guid(bufferValue).ToString();
                }
            }

            // DistinguishedName must be assigned before CalculatePath runs, because that method
            // reads the property. A non-string value gives a null DN and an empty Path.
            if (Collection.Contains("distinguishedName"))// used in some Active Directory records
            {
                DistinguishedName = Collection["distinguishedName"][0] as string;
                Path = CalculatePath();

            }
            else if (Collection.Contains("entryDN"))// used in some LDAP records
            {

                // Unlike the distinguishedName branch, an empty or null entryDN leaves both
                // DistinguishedName and Path null.
                var distinguishedName = Collection["entryDN"][0] as string;
                if (!string.IsNullOrEmpty(distinguishedName))
                {

                    // Keeps the part before the first '+' and then the pieces after the first
                    // comma that follows it. For example, "uid=a1+cn=Team A,ou=groups,dc=ex"
                    // becomes "uid=a1,ou=groups,dc=ex", and "cn=Team A" is dropped.
                    if (distinguishedName.Contains('+')) // if '+' is present we need this hack job put DN back together
                    {
                        // take first part of DN
                        string[] dnParts = distinguishedName.Split('+');
                        // first part is just value of member
                        string firstPart = dnParts[0];
                        // second half is important for path and DN
                        dnParts = dnParts[1].Split(',');
                        DistinguishedName = firstPart + ",";
                        // Starts at index 1 to skip the value that followed '+', and puts commas
                        // back between the remaining pieces but not after the last one.
                        for (int i = 1; i < dnParts.Count(); i++)
                            DistinguishedName += dnParts[i] + (i != dnParts.Count() - 1 ? "," : string.Empty);
                    }
                    else
                    {
                        DistinguishedName = distinguishedName;
                    }

                    // Runs after either '+' branch, so Path is always computed from the rebuilt
                    // DN.
                    Path = CalculatePath();
                }
            }

            // When false, every attribute inside this block is skipped, and Members, MemberOf and
            // CurrentMemberCount stay null.
            if (loadAllProperties)
            {
            
                if (Collection.Contains("assistant"))
                {
                    Assistant = Collection["assistant"][0] as string;
                }

                if (Collection.Contains("mobile"))
                {
                    CellPhone = Collection["mobile"][0] as string;
                }

                if (Collection.Contains("whenChanged"))
                {
                    // Convert.ToDateTime keeps the value's DateTimeKind. ToLocalTime treats an
                    // Unspecified kind as UTC, so whenChanged and whenCreated end up in the
                    // machine's local time zone.
                    var tempTime = Convert.ToDateTime(Collection["whenChanged"][0]);
                    Changed = tempTime.ToLocalTime();
                }

                if (Collection.Contains("l"))
                {
                    City = Collection["l"][0] as string;
                }

                if (Collection.Contains("co"))
                {
                    CountryName = Collection["co"][0] as string;
                }

                // Read separately from the Name fallback, so CommonName is filled whenever "cn"
                // exists, even if Name came from "Name".
                if (Collection.Contains("cn"))
                {
                    CommonName = Collection["cn"][0] as string;
                }

                if (Collection.Contains("company"))
                {
                    Company = Collection["company"][0] as string;
                }

        		// Manager is read only when a server registration is passed and its
        		// SyncManagersForUsers flag is on. Otherwise it stays null even if the attribute
        		// is present.
        		if(serverForGroupIds != null && serverForGroupIds.SyncManagersForUsers && Collection.Contains("manager"))
	        	{
					Manager = Collection["manager"][0] as string;
                }

                if (Collection.Contains("title"))
                {
                    OrganizationTitle = Collection["title"][0] as string;
                }

                if (Collection.Contains("whenCreated"))
                {
                    var tempTime = Convert.ToDateTime(Collection["whenCreated"][0]);
                    Created = tempTime.ToLocalTime();
                }

                if (Collection.Contains("department"))
                {
                    Department = Collection["department"][0] as string;
                }

                // When both department and departmentNumber exist, Department ends up holding
                // departmentNumber because it is assigned second.
                if (Collection.Contains("departmentNumber"))
                {
                    Department = Collection["departmentNumber"][0] as string;
                }

                if (Collection.Contains("description"))
                {
                    Description = Collection["description"][0] as string;
                }

                if (Collection.Contains("mail"))
                {
                    EmailAddress = Collection["mail"][0] as string;
                }
        
                if (Collection.Contains("employeeId"))
                {
                    EmployeeID = Collection["employeeId"][0] as string;
                }

                if (Collection.Contains("facsimileTelephoneNumber"))
                {
                    FaxNumber = Collection["facsimileTelephoneNumber"][0] as string;
                }

                if (Collection.Contains("givenName"))
                {
                    FirstName = Collection["givenName"][0] as string;
                }

                if (Collection.Contains("displayName"))
                {
                    FullDisplayName = Collection["displayName"][0] as string;
                }

                if (Collection.Contains("homeDirectory"))
                {
                    HomeDirectory = Collection["homeDirectory"][0] as string;
                }

                if (Collection.Contains("homeDrive"))
                {
                    HomeDrive = Collection["homeDrive"][0] as string;
                }

                if (Collection.Contains("homePhone"))
                {
                    HomePhone = Collection["homePhone"][0] as string;
                }

                if (Collection.Contains("sn"))
                {
                    LastName = Collection["sn"][0] as string;
                }

                // Every value of the multi-valued attribute is kept in order; foreach casts each
                // one to string and throws on a non-string value.
                if (Collection.Contains("memberOf"))
                {
                    List<string> memberOfs = new List<string>();

                    foreach (string memberOf in Collection["memberOf"])
                    {
                        memberOfs.Add(memberOf);
                    }

                    MemberOf = memberOfs.ToArray();
                    if (serverForGroupIds != null)
                    {
                        // The server is queried only when one was passed. MemberOfIds holds the
                        // Value of each returned pair in the order the call returns them, and
                        // stays null without a server.
                        ADNameValuePairResult[] tempdata = ActiveDirectoryQueryUtility.GetGroupIdsByGroupNames(serverForGroupIds, MemberOf);
                        MemberOfIds = tempdata.Select(x => x.Value).ToArray();

                    }
                }
        
                // The list is created even without a member attribute, so with loadAllProperties
                // Members is an empty array rather than null.
                List<string> members = new List<string>();

                if (Collection.Contains("member"))
                {
                    AddMembersFromPropertyToList(Collection["member"], members);
                }

                HasMoreMembers = false; // default value so everything walks as a referral later if not already set
                // Counted before any ranged values are appended. For example, no plain "member"
                // values plus one ranged property of 1500 values gives CurrentMemberCount 0 and
                // 1500 entries in Members.
                CurrentMemberCount = members.Count;

                // The server sends ranged names such as "member;range=0-1499" when a group is too
                // large to return in one piece. Every matching property appends its values, and
                // MemberRangeVarName keeps the last name seen.
                foreach (object prop in Collection.PropertyNames)
                {
                    var strProp = prop as string;
                    if (strProp != null && strProp.StartsWith("member;range="))
                    {
                        HasMoreMembers = true;
                        MemberRangeVarName = strProp;
                        AddMembersFromPropertyToList(Collection[strProp], members);
                    }
                }

                Members = members.ToArray();

                if (Collection.Contains("initials"))
                {
                    MiddleInitial = Collection["initials"][0] as string;
                }

                if (Collection.Contains("info"))
                {
                    Notes = Collection["info"][0] as string;
                }

                if (Collection.Contains("physicalDeliveryOfficeName"))
                {
                    Office = Collection["physicalDeliveryOfficeName"][0] as string;
                }

                if (Collection.Contains("postOfficeBox"))
                {
                    POBox = Collection["postOfficeBox"][0] as string;
                }

                if (Collection.Contains("profilePath"))
                {
                    ProfilePath = Collection["profilePath"][0] as string;
                }

                if (Collection.Contains("postalCode"))
                {
                    ZipCode = Collection["postalCode"][0] as string;
                }

                if (Collection.Contains("pager"))
                {
                    Pager = Collection["pager"][0] as string;
                }

                // The same "mobile" value was already copied to CellPhone above, so both
                // properties hold it.
                if (Collection.Contains("mobile"))
                {
                    MobilePhoneNumber = Collection["mobile"][0] as string;
                }

                if (Collection.Contains("ipPhone"))
                {
                    IpPhone = Collection["ipPhone"][0] as string;
                }

                if (Collection.Contains("telephoneNumber"))
                {
                    TelephoneNumber = Collection["telephoneNumber"][0] as string;
                }

                // Each of these "other..." attributes is copied value by value into its array; the
                // array stays null when the attribute is absent.
                if (Collection.Contains("otherTelephone"))
                {
                    List<string> phones = new List<string>();
                    foreach (string number in Collection["otherTelephone"])
                    {
                        phones.Add(number);
                    }

                    TelephoneNumberAdditionalList = phones.ToArray();
                }

                if (Collection.Contains("otherHomePhone"))
                {
                    List<string> phones = new List<string>();
                    foreach (string number in Collection["otherHomePhone"])
                    {
                        phones.Add(number);
                    }

                    HomePhoneNumberAdditionalList = phones.ToArray();
                }

                if (Collection.Contains("otherIpPhone"))
                {
                    List<string> phones = new List<string>();
                    foreach (string number in Collection["otherIpPhone"])
                    {
                        phones.Add(number);
                    }

                    IpPhoneAdditionalList = phones.ToArray();
                }

                if (Collection.Contains("otherPager"))
                {
                    List<string> phones = new List<string>();
                    foreach (string number in Collection["otherPager"])
                    {
                        phones.Add(number);
                    }

                    PagerAdditionalList = phones.ToArray();
                }

                if (Collection.Contains("otherMobile"))
                {
                    List<string> phones = new List<string>();
                    foreach (string number in Collection["otherMobile"])
                    {
                        phones.Add(number);
                    }

                    MobilePhoneNumberAdditionalList = phones.ToArray();
                }

                if (Collection.Contains("otherFacsimileTelephoneNumber"))
                {
                    List<string> phones = new List<string>();
                    foreach (string number in Collection["otherFacsimileTelephoneNumber"])
                    {
                        phones.Add(number);
                    }

                    FaxNumberAdditionalList = phones.ToArray();
                }

            }

            // Read even when loadAllProperties is false; "uid" is the LDAP fallback used only when
            // sAMAccountName is absent.
            if (Collection.Contains("sAMAccountName") )
            {
                SamAccountName = Collection["sAMAccountName"][0] as string;
            }
            else if(Collection.Contains("uid"))
            {
                SamAccountName = Collection["uid"][0] as string;
            }

            // SecurityIdentifier parses the binary SID from offset 0, and ToString gives its
            // textual "S-..." form. SIDBYTES keeps the raw bytes alongside it.
            if (Collection.Contains("objectSid"))
            {
                // SIDBYTES
                SIDBYTES = Collection["objectSid"][0] as byte[];
                // SID
                SID = new System.Security.Principal.SecurityIdentifier(SIDBYTES, 0).ToString();
            }

            if (Collection.Contains("scriptPath"))
            {
                ScriptPath = Collection["scriptPath"][0] as string;
            }

            if (Collection.Contains("st"))
            {
                State = Collection["st"][0] as string;
            }


            if (Collection.Contains("streetAddress"))
            {
                Street = Collection["streetAddress"][0] as string;
            }

            if (Collection.Contains("userPrincipalName"))
            {
                UserPrincipalName = Collection["userPrincipalName"][0] as string;
            }

            // USNChanged wins over modifyTimestamp when both exist. If neither attribute is
            // present, the property keeps its default of 0.
            if (Collection.Contains("USNChanged"))
            {
                try
                {
                    // A non-numeric value gives 0, and the catch also gives 0 when element [0] is
                    // null and ToString throws.
                    if(long.TryParse(Collection["USNChanged"][0].ToString(), out _))
                    {
                        USNChanged = long.Parse(Collection["USNChanged"][0].ToString());
                    }
                    else
                    {
                        USNChanged = 0;
                    }
                }
                catch
                {
                    USNChanged = 0;
                }

            }
            else if (Collection.Contains("modifyTimestamp"))
            {
                try
                {
                    // DateTime.Parse uses the current culture, so the accepted timestamp text
                    // depends on the machine's regional settings.
                    var tempDate = Collection["modifyTimestamp"][0].ToString();
                    if (DateTime.TryParse(tempDate, out _))
                    {
                        var parsedTime = DateTime.Parse(tempDate);
                        // Formats the time as a 14-digit number in year, month, day, hour, minute,
                        // second order, so a later time always gives a larger number. That number
                        // is then stored in place of an update sequence number.
                        tempDate = parsedTime.ToString("yyyyMMddHHmmss");
                        if (long.TryParse(tempDate, out _))
                        {
                            USNChanged = long.Parse(tempDate);
                        }
                        else
                        {
                            USNChanged = 0;
                        }

                    }
                    else
                    {
                        
                        USNChanged = 0;
                    }
                }
                catch
                {
                    USNChanged = 0;
                }
            }
            
        }

        /// <summary>
        /// The lazy ".*?" stops at the first comma whose preceding character is not a backslash, so
        /// an escaped comma inside a CN value stays part of the match.
        /// </summary>
        static Regex RegexToFindCnComma = new Regex(@"CN=.*?[^\\],"); //matches CN= up to the commma preceding and excluding another 'CN'
        static Regex RegexToFindCnNoComma = new Regex(@"CN=.*"); //matches CN= to the end of the string

        /// <summary>
        /// this method appends All CN fields found in DN. To the member Collection
        /// </summary>
        /// <param name="Collection"></param>
        /// <param name="Members"></param>
        private void AddMembersFromPropertyToList(ResultPropertyValueCollection Collection, List<String> Members)
        {
            // Each value is cast to string by foreach; null or empty values are skipped rather
            // than added.
            foreach (string member in Collection)
            {
                if (!string.IsNullOrEmpty(member))
                {
                    string lowerCased = member.Replace("cn", "CN"); //Normalise to uppercase to allow for differences in AD implementation

                    Match match = RegexToFindCnComma.Match(lowerCased);  //check if the DN contains a comma (i.e. further members to follow)
                    if (match.Success)
                    {
                        // Worked example: "CN=Web\, Team,OU=Groups,DC=ex" matches "CN=Web\, Team,"
                        // (14 characters). The value starts at index 3, the substring length is 14
                        // - 4 = 10, giving "Web\, Team", and Regex.Unescape turns that into "Web,
                        // Team".
                        int valueIndexStart = match.Value.IndexOf("=") + 1;
                        Members.Add(Regex.Unescape(match.Value.Substring(valueIndexStart, match.Length - (1 + valueIndexStart)))); //add all member strings up to the next 'CN'
                    }
                    else
                    {
                        // Reached when no unescaped comma follows the CN, as in "CN=Web", which
                        // yields "Web". A DN with no "CN=" at all, such as "uid=a1,ou=people",
                        // adds nothing.
                        match = RegexToFindCnNoComma.Match(lowerCased); //check that the DN contains at least onse 'CN'
                        if (match.Success)
                        {
                            int valueIndexStart = match.Value.IndexOf("=") + 1;
                            Members.Add(Regex.Unescape(match.Value.Substring(valueIndexStart))); //add the last member string of the record
                        }
                    }
                }
            }

        }

        /// <summary>
        /// This splits on every unescaped comma and reverses the pieces so the root
        /// comes first. Each piece keeps only the text after its first '='. Example:
        /// "CN=Web,OU=Apps,DC=corp,DC=local" gives "local\corp\Apps\Web". An empty DN gives an
        /// empty string.
        /// </summary>
        private string CalculatePath()
        {
            StringBuilder activeDirectoryPath = new StringBuilder();

            List<string> parts = new List<string>();

            if (!string.IsNullOrEmpty(DistinguishedName))
            {
                // The negative lookbehind splits only on commas not preceded by a backslash, so
                // "CN=Web\, Team" stays one piece and keeps its backslash in the path.
                parts.AddRange(Regex.Split(DistinguishedName, @"(?<!\\),"));

                // Reverse the order of the DN values.
                parts.Reverse();

                foreach (string part in parts)
                {
                    if (activeDirectoryPath.Length > 0)
                    {
                        activeDirectoryPath.Append(@"\");
                    }

                    // Trim removes spaces left after commas. A piece without '=' makes IndexOf
                    // return -1, so Substring(0) keeps the whole piece.
                    string trimmedPart = part.Trim();
                    activeDirectoryPath.Append(trimmedPart.Substring(trimmedPart.IndexOf('=') + 1));
                }
            }

            return activeDirectoryPath.ToString();
        }

        [DataMember]
        public Guid? Guid { get; set; }
        [DataMember]
        public string Name { get; set; }
        [DataMember]
        public string ObjectId { get; set; }
        [DataMember]
        public string FirstName { get; set; }
        [DataMember]
        public string Initials { get; set; }
        [DataMember]
        public string LastName { get; set; }
        [DataMember]
        public string EmailAddress { get; set; }
        [DataMember]
        public string DisplayName { get; set; }
        [DataMember]
        public string Description { get; set; }
        [DataMember]
        public string Office { get; set; }
        [DataMember]
        public string TelephoneNumber { get; set; }
        [DataMember]
        public string[] TelephoneNumberAdditionalList { get; set; }
        /// <summary>
        /// Holds either the directory's update sequence number or, on LDAP servers, the 14-digit
        /// timestamp number built in the constructor. It is 0 when the value cannot be parsed.
        /// </summary>
        [DataMember]
        public long USNChanged { get; set; }
        [DataMember]
        public string WebPage { get; set; }
        [DataMember]
        public int AccountControl { get; set; }
        [DataMember]
        public string Assistant { get; set; }
        [DataMember]
        public DateTime Changed { get; set; }
        [DataMember]
        public string CommonName { get; set; }
        [DataMember]
        public DateTime Created { get; set; }
        [DataMember]
        public string Department { get; set; }
        [DataMember]
        public string DepartmentNumber { get; set; }
        [DataMember]
        public string DistinguishedName { get; set; }
        /// <summary>
        /// Set only when a distinguishedName or non-empty entryDN was read; otherwise it stays
        /// null.
        /// </summary>
        [DataMember]
        public string Path { get; set; }
        [DataMember]
        public string CellPhone { get; set; }
        [DataMember]
        public string EmployeeID { get; set; }
        [DataMember]
        public string FullDisplayName { get; set; }
        [DataMember]
        public string HomePhone { get; set; }
        [DataMember]
        public string MiddleInitial { get; set; }
        [DataMember]
        public string Notes { get; set; }
        [DataMember]
        public string POBox { get; set; }
        [DataMember]
        public string ZipCode { get; set; }
        [DataMember]
        public string[] WebPageAdditionalList { get; set; }
        [DataMember]
        public string[] MemberOf { get; set; }
        [DataMember]
        public string[] MemberOfIds { get; set; }
        /// <summary>
        /// Contains only the first CN value of each member DN, not the full DN, so two members with
        /// the same CN in different containers give identical entries.
        /// </summary>
        [DataMember]
        public string[] Members { get; set; }
        [DataMember]
        public string Street { get; set; }
        [DataMember]
        public string PostOfficeBox { get; set; }
        [DataMember]
        public string City { get; set; }
        [DataMember]
        public string State { get; set; }
        [DataMember]
        public string PostalCode { get; set; }
        [DataMember]
        public int? CountryCode { get; set; }
        [DataMember]
        public string CountryA2 { get; set; }
        [DataMember]
        public string CountryName { get; set; }
        [DataMember]
        public string UserLogonName { get; set; }
        [DataMember]
        public string MiddleName { get; set; }
        /// <summary>
        /// the member collection gets returned in groups of 1500, and this indicates if more should be loaded
        /// </summary>
        [DataMember]
        public bool HasMoreMembers { get; set; }
        /// <summary>
        /// The variable name to get the next 1500. it looks like:
        /// "member;range=1-1500"
        /// then
        /// "member;range=1501-3000"
        /// then
        /// "member;range=3001-*" (no parameter = to the end of list)
        /// </summary>
        [DataMember]
        public string MemberRangeVarName { get; set; }
        /// <summary>
        /// Null when loadAllProperties is false; otherwise the number of values from the plain
        /// "member" attribute only.
        /// </summary>
        [DataMember]
        public int? CurrentMemberCount { get; set; }
        [DataMember]
        public string HomeDirectory { get; set; }
        [DataMember]
        public string HomeDrive { get; set; }
        [DataMember]
        public string EmployeeId { get; set; }
        [DataMember]
        public string UserPrincipalName { get; set; }
        [DataMember]
        public string SamAccountName { get; set; }
        [DataMember]
        public byte[] SIDBYTES { get; set; }
        [DataMember]
        public string SID { get; set; }
        [DataMember]
        public bool AllowReversiblePasswordEncryption { get; set; }
        [DataMember]
        public bool UserCannotChangePassword { get; set; }
        [DataMember]
        public string ScriptPath { get; set; }
        [DataMember]
        public bool PasswordNotRequired { get; set; }
        [DataMember]
        public bool PasswordNeverExpires { get; set; }
        [DataMember]
        public bool StorePasswordUsingReversibleEncription { get; set; }
        [DataMember]
        public bool SmartcardLogonRequired { get; set; }
        [DataMember]
        public bool AccountIsDisabled { get; set; }
        [DataMember]
        public DateTime? AccountExpirationDate { get; set; }
        [DataMember]
        public DateTime? LastModifiedDate { get; set; }
        /// <summary>
        /// Returns the first element cast to DateTime when the array is non-null and not empty, and
        /// null otherwise. A first element that is not a boxed DateTime throws
        /// InvalidCastException.
        /// </summary>
        public static DateTime? GetDateTimeFromExtensionResults(object[] result) => result is { Length: > 0 } ? (DateTime) result[0] : new DateTime?();
        [DataMember]
        public bool AccountIsTrustedForDelegation { get; set; }
        [DataMember]
        public string ProfilePath { get; set; }
        [DataMember]
        public string LogonScript { get; set; }
        [DataMember]
        public string HomeFolder { get; set; }
        [DataMember]
        public string HomePhoneNumber { get; set; }
        [DataMember]
        public string[] HomePhoneNumberAdditionalList { get; set; }
        [DataMember]
        public string Pager { get; set; }
        [DataMember]
        public string[] PagerAdditionalList { get; set; }
        [DataMember]
        public string MobilePhoneNumber { get; set; }
        [DataMember]
        public string[] MobilePhoneNumberAdditionalList { get; set; }
        [DataMember]
        public string FaxNumber { get; set; }
        [DataMember]
        public string[] FaxNumberAdditionalList { get; set; }
        [DataMember]
        public string IpPhone { get; set; }
        [DataMember]
        public string[] IpPhoneAdditionalList { get; set; }
        [DataMember]
        public string PhoneNotes { get; set; }
        [DataMember]
        public string OrganizationTitle { get; set; }
        [DataMember]
        public string OrganizationDepartment { get; set; }
        [DataMember]
        public string Company { get; set; }
        [DataMember]
        public string Manager { get; set; }
        [DataMember]
        public string EmployeeNumber { get; set; }
        [DataMember]
        public string EmployeeType { get; set; }

        /// <summary>
        /// Write-only: the setter replaces the array held in _additionalAttributeNames and has no
        /// getter.
        /// </summary>
        public string[] AdditionalAttributeNames
        {
            set { _additionalAttributeNames = value; }
        }
    }


    /// <summary>
    /// Adds no properties of its own; its data comes entirely from the base class.
    /// </summary>
    [Serializable]
    public class ActiveDirectoryUser : ActiveDirectoryMember
    {
        public ActiveDirectoryUser()
        {
        }

        /// <summary>
        /// Calls the two-argument base constructor, so all optional attributes are loaded and group
        /// ids are looked up whenever a server is passed.
        /// </summary>
        public ActiveDirectoryUser(ResultPropertyCollection Collection, PortableActiveDirectoryServerRegistation server)
            : base(Collection,server)
        {
        }
    }
}
