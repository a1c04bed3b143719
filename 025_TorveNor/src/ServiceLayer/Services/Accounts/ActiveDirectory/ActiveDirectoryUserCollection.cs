/*
 * Turns one directory search result into a serializable member object. The main constructor reads
 * the ResultPropertyCollection attribute by attribute. It takes the first value of single-valued
 * attributes and copies every value of list attributes. When an Active Directory name is absent it
 * falls back to another name: cn, entryDN, uid or modifyTimestamp. DistinguishedName must be set
 * before CalculatePath runs, because Path is built from it, and member DNs pass through
 * AddMembersFromPropertyToList, which keeps only their CN text. When a server registration is
 * given, memberOf group DNs are also resolved to ids through ActiveDirectoryQueryUtility, and
 * ActiveDirectoryUser always loads every property.
 */
using System;
using System.Collections.Generic;
using System.DirectoryServices;
using System.Linq;
using System.Security.Principal;
using System.Text;
using System.Text.RegularExpressions;
using System.Runtime.Serialization;

namespace TorveNor.ServiceLayer.Services.Accounts.ActiveDirectory
{
    /// <summary>
    /// Under DataContract serialization only the properties marked DataMember are written, so the
    /// static PropertiesToLoad and the write-only AdditionalAttributeNames are not part of the
    /// serialized form.
    /// </summary>
    [DataContract]
    public class ActiveDirectoryMember
    {
        private string[] _additionalAttributeNames = new string[0];

        public ActiveDirectoryMember() { }

        /// <summary>
        /// Static, so one collection is shared by every instance and every thread; the constructors
        /// shown do not read it.
        /// </summary>
        [DSDescription("DSPropertiesToLoad")]
        public static System.Collections.Specialized.StringCollection PropertiesToLoad
        { get; set; }

        /// <summary>
        /// Chains to the main constructor with loadAllProperties set to true, so every attribute
        /// the class knows is read.
        /// </summary>
        public ActiveDirectoryMember(ResultPropertyCollection Collection, PortableActiveDirectoryServerRegistation serverForGroupIds) 
            : this(Collection, serverForGroupIds, true)
        {

        }
        /// <summary>
        /// Attributes outside the loadAllProperties block are read on every path: name, object id,
        /// DN and path, account name, SID, script path, state, street, UPN and change number. When
        /// loadAllProperties is false, MemberOf, Members and the other list properties stay null.
        /// </summary>
        public ActiveDirectoryMember(ResultPropertyCollection Collection, PortableActiveDirectoryServerRegistation serverForGroupIds, bool loadAllProperties)
        {
            //********Item level*************
            if (Collection.Contains("userAccountControl"))
            {
                // The first value is cast to a nullable int, and a null value falls back to 0.
                AccountControl = (int?)Collection["userAccountControl"][0] ?? 0;

                // Bit 0x2 of userAccountControl is the account-disabled flag. For example, 514
                // (0x202) gives true and 512 (0x200) gives false.
                AccountIsDisabled = (AccountControl & 0x2) != 0;
            }

            // Name prefers the Name attribute and falls back to cn, so entries from directories
            // without Name still get a name.
            if (Collection.Contains("Name"))
            {
                Name = Collection["Name"][0] as string;
            }
            else if (Collection.Contains("cn"))
            {
                Name = Collection["cn"][0] as string;
            }

            if (Collection.Contains("objectGuid"))
            {
                // Guid(byte[]) reads the 16 binary bytes of objectGuid, and ObjectId stores the
                // hyphenated string form; the Guid property itself is not set here.
                byte[] objectGuidAsByteArray = Collection["objectGuid"][0] as byte[];

                if(objectGuidAsByteArray != null)
                {
                    ObjectId = new Guid(objectGuidAsByteArray).ToString(); 
                }
            }

            if (Collection.Contains("distinguishedName"))
            {
                // DistinguishedName has to be assigned before CalculatePath is called, because
                // that method reads the property and not a parameter.
                DistinguishedName = Collection["distinguishedName"][0] as string;
                this.Path = CalculatePath();
            }
            else if (Collection.Contains("entryDN"))
            {
                var dn = Collection["entryDN"][0] as string;
                if (!string.IsNullOrEmpty(dn))
                {
                    // A '+' marks a multi-valued RDN. Only the part before the first '+' is kept,
                    // followed by the parent RDNs. For example,
                    // "cn=Jo+uid=jo,ou=People,dc=ex,dc=com" splits into "cn=Jo" and
                    // "uid=jo,ou=People,dc=ex,dc=com". The loop starts at index 1, which skips
                    // "uid=jo", and gives "cn=Jo,ou=People,dc=ex,dc=com".
                    if (dn.Contains('+'))
                    {
                        var splitDN = dn.Split(new char[] { '+' });
                        var cn = splitDN[0];
                        var rdns = splitDN[1].Split(new char[] { ',' });
                        DistinguishedName = $"{cn},";
                        for (int i = 1; i < rdns.Count(); i++)
                            DistinguishedName += $"{rdns[i]}{(i != rdns.Count() - 1 ? "," : string.Empty)}";
                    }
                    else
                    {
                        DistinguishedName = dn;
                    }

                    this.Path = this.CalculatePath();
                }
            }
            // Everything inside this block is skipped when loadAllProperties is false, which
            // leaves those properties at their defaults.
            if (loadAllProperties)
            {
                if (Collection.Contains("assistant"))
                    Assistant = Collection["assistant"][0] as string;
                // mobile is read twice. It fills CellPhone here and MobilePhoneNumber further
                // down, so both properties hold the same value.
                if (Collection.Contains("mobile"))
                    CellPhone = Collection["mobile"][0] as string;
                if (Collection.Contains("whenChanged"))
                    Changed = Convert.ToDateTime(Collection["whenChanged"][0]).ToLocalTime();
                if (Collection.Contains("l"))
                    City = Collection["l"][0] as string;
                if (Collection.Contains("co"))
                    CountryName = Collection["co"][0] as string;
                if (Collection.Contains("cn"))
                    CommonName = Collection["cn"][0] as string;
                if (Collection.Contains("company"))
                    Company = Collection["company"][0] as string;
                if (Collection.Contains("manager"))
                    Manager = Collection["manager"][0] as string;
                if (Collection.Contains("title"))
                    OrganizationTitle = Collection["title"][0] as string;
                if (Collection.Contains("whenCreated"))
                    Created = Convert.ToDateTime(Collection["whenCreated"][0]).ToLocalTime();
                if (Collection.Contains("department"))
                    Department = Collection["department"][0] as string;
                if (Collection.Contains("description"))
                    Description = Collection["description"][0] as string;
                if (Collection.Contains("mail"))
                {
                    EmailAddress = Collection["mail"][0] as string;
                }
                if (Collection.Contains("employeeId"))
                    EmployeeID = Collection["employeeId"][0] as string;
                if (Collection.Contains("facsimileTelephoneNumber"))
                    FaxNumber = Collection["facsimileTelephoneNumber"][0] as string;
                if (Collection.Contains("givenName"))
                    FirstName = Collection["givenName"][0] as string;
                if (Collection.Contains("displayName"))
                    FullDisplayName = Collection["displayName"][0] as string;
                if (Collection.Contains("homeDirectory"))
                    HomeDirectory = Collection["homeDirectory"][0] as string;
                if (Collection.Contains("homeDrive"))
                    HomeDrive = Collection["homeDrive"][0] as string;
                if (Collection.Contains("homePhone"))
                    HomePhone = Collection["homePhone"][0] as string;
                if (Collection.Contains("sn"))
                    LastName = Collection["sn"][0] as string;
                // memberOf is multi-valued, so every value is copied, and each one is a full group
                // DN.
                if (Collection.Contains("memberOf"))
                {
                    MemberOf = new List<string>();
                    ResultPropertyValueCollection ResultPropertyValueCollectionLocal = Collection["memberOf"];

                    foreach (string memberOfEntry in ResultPropertyValueCollectionLocal)
                    {
                        MemberOf.Add(memberOfEntry);
                    }
                    // Group ids are looked up only when a server registration is given. Otherwise
                    // MemberOfIds stays null even though MemberOf is filled.
                    if (serverForGroupIds != null)
                    {
                        var ids = ActiveDirectoryQueryUtility.GetGroupIdsByGroupNames(serverForGroupIds, MemberOf.ToArray());
                        MemberOfIds = new List<string>();
                        MemberOfIds.AddRange(ids.Select(x => x.Value));
                    }
                }
                // Members is created even when no member attribute exists, so an empty list means
                // no members were returned.
                Members = new List<string>();
                if (Collection.Contains("member"))
                {
                    AddMembersFromPropertyToList(Collection["member"], Members);
                }

                // A large group can return its members under a ranged key such as
                // "member;range=0-1499" instead of plain "member". This loop finds any such keys
                // and appends their values.
                HasMoreMembers = false;
                // Taken before the ranged values are added, so it counts only values from the
                // plain "member" attribute.
                CurrentMemberCount = Members.Count;
                foreach (var key in Collection.PropertyNames)
                {
                    if (key is string keyStr)
                    {
                        if (keyStr.StartsWith("member;range="))
                        {
                            HasMoreMembers = true;
                            // Holds the last ranged key found, which the caller can use to ask for
                            // the next range.
                            MemberRangeVarName = keyStr;
                            AddMembersFromPropertyToList(Collection[keyStr], Members);
                        }
                    }
                }

                if (Collection.Contains("initials"))
                    MiddleInitial = Collection["initials"][0] as string;
                if (Collection.Contains("info"))
                    Notes = Collection["info"][0] as string;
                if (Collection.Contains("physicalDeliveryOfficeName"))
                    Office = Collection["physicalDeliveryOfficeName"][0] as string;
                if (Collection.Contains("postOfficeBox"))
                    POBox = Collection["postOfficeBox"][0] as string;
                if (Collection.Contains("profilePath"))
                    ProfilePath = Collection["profilePath"][0] as string;
                if (Collection.Contains("postalCode"))
                    ZipCode = Collection["postalCode"][0] as string;
                if (Collection.Contains("pager"))
                    Pager = Collection["pager"][0] as string;
                if (Collection.Contains("mobile"))
                    MobilePhoneNumber = Collection["mobile"][0] as string;
                if (Collection.Contains("ipPhone"))
                    IpPhone = Collection["ipPhone"][0] as string;
                if (Collection.Contains("telephoneNumber"))
                    TelephoneNumber = Collection["telephoneNumber"][0] as string;

                // Each "other..." attribute is multi-valued and is copied into a string array; an
                // absent attribute leaves its array null.
                if (Collection.Contains("otherTelephone"))
                {
                    var myList = new List<string>();
                    foreach (string item in Collection["otherTelephone"])
                    {
                        myList.Add(item);
                    }

                    TelephoneNumberAdditionalList = myList.ToArray();
                }
                if (Collection.Contains("otherHomePhone"))
                {
                    var myList = new List<string>();
                    foreach (string item in Collection["otherHomePhone"])
                    {
                        myList.Add(item);
                    }

                    HomePhoneNumberAdditionalList = myList.ToArray();
                }
                if (Collection.Contains("otherIpPhone"))
                {
                    var myList = new List<string>();
                    foreach (string item in Collection["otherIpPhone"])
                    {
                        myList.Add(item);
                    }

                    IpPhoneAdditionalList = myList.ToArray();
                }
                if (Collection.Contains("otherPager"))
                {
                    var myList = new List<string>();
                    foreach (string item in Collection["otherPager"])
                    {
                        myList.Add(item);
                    }

                    PagerAdditionalList = myList.ToArray();
                }
                if (Collection.Contains("otherMobile"))
                {
                    var myList = new List<string>();
                    foreach (string item in Collection["otherMobile"])
                    {
                        myList.Add(item);
                    }

                    MobilePhoneNumberAdditionalList = myList.ToArray();
                }
                if (Collection.Contains("otherFacsimileTelephoneNumber"))
                {
                    var myList = new List<string>();
                    foreach (string item in Collection["otherFacsimileTelephoneNumber"])
                    {
                        myList.Add(item);
                    }

                    FaxNumberAdditionalList = myList.ToArray();
                }


            }//end load all properties


            // sAMAccountName is preferred, and uid is the fallback for directories that identify
            // accounts that way.
            if (Collection.Contains("sAMAccountName"))
            {
                SamAccountName = Collection["sAMAccountName"][0] as string;
            }
            else if (Collection.Contains("uid"))
            {
                SamAccountName = Collection["uid"][0] as string;
            }

            if (Collection.Contains("objectSid"))
            {
                // The raw binary SID is kept, and SecurityIdentifier turns it into its text form,
                // beginning "S-1-".
                SIDBYTES = Collection["objectSid"][0] as byte[];
                SID = new SecurityIdentifier(SIDBYTES, 0).ToString();
            }

            if (Collection.Contains("scriptPath"))
                ScriptPath = Collection["scriptPath"][0] as string;
            if (Collection.Contains("st"))
                State = Collection["st"][0] as string;
            if (Collection.Contains("streetAddress"))
                Street = Collection["streetAddress"][0] as string;
            if (Collection.Contains("userPrincipalName"))
                UserPrincipalName = Collection["userPrincipalName"][0] as string;

            // USNChanged is parsed from the value's text, and any text that is not a long gives 0.
            if (Collection.Contains("USNChanged"))
            {
                try
                {
                    long result;
                    if (long.TryParse((Collection["USNChanged"][0].ToString()), out result))
                    {
                        USNChanged = long.Parse((Collection["USNChanged"][0].ToString()));
                    }
                    else
                        USNChanged = 0;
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
                    string timestamp = Collection["modifyTimestamp"][0].ToString();
                    DateTime returnValue;
                    // If the timestamp text does not parse as a DateTime, or anything throws, the
                    // value stays 0.
                    if (DateTime.TryParse(timestamp, out returnValue))
                    {
                        DateTime value = DateTime.Parse(timestamp);
                        timestamp = value.ToString("yyyyMMddHHmmss");
                        long result;
                        if (long.TryParse(timestamp, out result))
                        {
                            USNChanged = long.Parse(timestamp);
                        }
                        else
                            USNChanged = 0;
                    }else
                    {
                        USNChanged = 0;
                    }
                         
                }
                catch
                {
                    USNChanged = 0;
                }
            }
        } // end collection constructor

        /// <summary>
        /// This method adds the collection of members to the members list, but also springs the distinguished name portion of the property to be just the "CN" part
        /// </summary>
        /// <param name="Collection"></param>
        /// <param name="Members"></param>
        private void AddMembersFromPropertyToList(ResultPropertyValueCollection Collection, List<string> Members)
        {
            // Each DN value is reduced to the text of its CN, and empty values are skipped.
            foreach (string item in Collection)
            {
                if (!string.IsNullOrEmpty(item))
                {
                    // Every lowercase "cn" in the string is replaced with "CN", because both
                    // patterns match only the uppercase "CN=".
                    string strToUpdate = item.Replace("cn", "CN");
                    // The lazy pattern stops at the first comma that has no backslash before it.
                    // Escaped commas inside the name are therefore kept.
                    Match match = RegexToFindCnComma.Match(strToUpdate);
                    if (match.Success)
                    {
                        int start = match.Value.IndexOf("=") + 1;
                        // Cuts out the text after "=" and drops the closing comma. For example,
                        // "CN=Doe\, Jo,OU=Staff" matches "CN=Doe\, Jo,", so start is 3 and the
                        // length is 12-4=8. That gives "Doe\, Jo", which Regex.Unescape turns into
                        // "Doe, Jo".
                        Members.Add(Regex.Unescape(match.Value.Substring(start, match.Length - (1 + start))));
                    }
                    else
                    {
                        // Used when no unescaped comma follows the CN, as in a bare "CN=Jo". It
                        // takes everything after the "=".
                        match = RegexToFindCnNoComma.Match(strToUpdate);
                        if (match.Success)
                        {
                            int start = match.Value.IndexOf("=") + 1;
                            Members.Add(Regex.Unescape(match.Value.Substring(start)));
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Static and built once, these patterns are shared by every instance. RegexToFindCnComma
        /// needs at least one character before the closing comma.
        /// </summary>
        private static Regex RegexToFindCnComma = new Regex(@"CN=.*?[^\\],");
        private static Regex RegexToFindCnNoComma = new Regex(@"CN=.*");

        /// <summary>
        /// Builds a backslash path from root to leaf by splitting on unescaped commas and keeping the text
        /// after the first '=' of each RDN. For example, "CN=Jo,OU=Staff,DC=example,DC=com" gives
        /// "com\example\Staff\Jo". An empty or null DistinguishedName gives an empty string.
        /// </summary>
        private string CalculatePath()
        {
            StringBuilder sb = new StringBuilder();
            List<string> strings = new List<string>();
            if (!string.IsNullOrEmpty(DistinguishedName))
            {
                // The negative lookbehind splits only at commas with no backslash before them, so
                // "CN=Doe\, Jo" stays one part.
                strings.AddRange(Regex.Split(DistinguishedName, @"(?<!\\),"));


                // A DN lists the leaf first, so reversing the parts puts the root first.
                strings.Reverse();
                foreach (string str in strings)
                {
                    // The separator goes only between parts, so the path has no leading or
                    // trailing backslash.
                    if (sb.Length > 0)
                        sb.Append("\\");

                    //This joins the top wide url with every string after the first equals.  Example: DC=example,DC=com  (The top)
                    sb.Append(str.Trim().Substring(str.Trim().IndexOf('=') + 1));
                }
            }
            return sb.ToString();
        }

        [DataMember]
        public Guid? Guid { get; set; }

        [DataMember]
        public string Name { get; set; }

        [DataMember]
        public string ObjectId { get; set; }

        [DataMember]
        public string FirstName { get; set; } //Assigned to "givenName" optional

        [DataMember]
        public string Initials { get; set; }

        [DataMember]
        public string LastName { get; set; } //Assigned to "sn" optional

        [DataMember]
        public string EmailAddress { get; set; } //Assigned to "mail" optional

        [DataMember]
        public string DisplayName { get; set; }

        [DataMember]
        public string Description { get; set; } //Assigned to "description" optional

        [DataMember]
        public string Office { get; set; }

        [DataMember]
        public string TelephoneNumber { get; set; }//Assigned to "telephoneNumber" optional

        [DataMember]
        public string[] TelephoneNumberAdditionalList { get; set; } //Assigned to "otherTelephone" optional

        /// <summary>
        /// Holds the parsed USNChanged, the timestamp-derived number, or 0 when parsing failed.
        /// When neither attribute exists it stays at its default of 0.
        /// </summary>
        [DataMember]
        public long USNChanged { get; set; }

        [DataMember]
        public string WebPage { get; set; }

        /// <summary>
        /// Raw userAccountControl flags; it is 0 when the attribute is absent.
        /// </summary>
        [DataMember]
        public int AccountControl { get; set; }

        [DataMember]
        public string Assistant { get; set; } //Assigned to "assistant" optional

        [DataMember]
        public DateTime Changed { get; set; }

        [DataMember]
        public string CommonName { get; set; }

        [DataMember]
        public DateTime Created { get; set; }

        [DataMember]
        public string Department { get; set; }

        [DataMember]
        public string DistinguishedName { get; set; }

        /// <summary>
        /// Set only when a DN was found, from the DN reversed and joined with backslashes.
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

        /// <summary>
        /// Full group DNs exactly as the directory returned them.
        /// </summary>
        [DataMember]
        public List<string> MemberOf { get; set; }
        
        /// <summary>
        /// Lines up with MemberOf only as far as the lookup returns one entry per name.
        /// </summary>
        [DataMember]
        public List<string> MemberOfIds { get; set; }

        /// <summary>
        /// Holds only the CN text of each member DN, so two members with the same CN under
        /// different OUs look the same here.
        /// </summary>
        [DataMember]
        public List<string> Members { get; set; }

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
        /// True whenever a ranged member key was present, even if that range happened to hold every
        /// member.
        /// </summary>
        [DataMember]
        public bool HasMoreMembers { get; set; }

        [DataMember]
        public string MemberRangeVarName { get; set; }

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

        /// <summary>
        /// Raw binary form of objectSid, kept next to the text form in SID.
        /// </summary>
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

        /// <summary>
        /// Derived from bit 0x2 of AccountControl when userAccountControl is present; otherwise
        /// false.
        /// </summary>
        [DataMember]
        public bool AccountIsDisabled { get; set; }

        [DataMember]
        public DateTime? AccountExpirationDate { get; set; }

        [DataMember]
        public DateTime? LastModifiedDate { get; set; }

        /// <summary>
        /// Returns the first element as a DateTime, or null when the array is null or empty. A
        /// first element that is not a boxed DateTime throws InvalidCastException.
        /// </summary>
        public static DateTime? GetDateTimeFromExtensionResults(object[] result)
        {
            return result != null && result.Length > 0 ? new DateTime?((DateTime)result[0]) : new DateTime?();
        }
        /// <summary>
        /// Gets or sets a value that specifies whether the user account is trusted for Kerberos delegation.
        /// Trusting a user for delegation allows it to request services on behalf of another user.
        /// </summary>
        [DataMember]
        public bool AccountIsTrustedForDelegation { get; set; }

        /// <summary>
        /// Gets or sets the path fo the user's profile.
        /// </summary>
        [DataMember]
        public string ProfilePath { get; set; }

        /// <summary>
        /// Gets or sets the path for the user's logon script.
        /// </summary>
        [DataMember]
        public string LogonScript { get; set; }

        /// <summary>
        /// Gets or sets the name of the user's home directory.
        /// </summary>
        [DataMember]
        public string HomeFolder { get; set; }

        /// <summary>
        /// Gets or sets the telephone number at the user's home.
        /// </summary>
        [DataMember]
        public string HomePhoneNumber { get; set; }

        /// <summary>
        /// Filled from otherHomePhone, while the single home number goes to HomePhone rather than
        /// HomePhoneNumber.
        /// </summary>
        [DataMember]
        public string[] HomePhoneNumberAdditionalList { get; set; }

        /// <summary>
        /// Gets or sets the number of the user's pager.
        /// </summary>
        [DataMember]
        public string Pager { get; set; }

        /// <summary>
        /// Filled from otherPager. Each of these additional arrays stays null when its attribute is
        /// absent.
        /// </summary>
        [DataMember]
        public string[] PagerAdditionalList { get; set; }

        /// <summary>
        /// Gets or sets the number of the user's mobile phone.
        /// </summary>
        [DataMember]
        public string MobilePhoneNumber { get; set; }

        /// <summary>
        /// Filled from otherMobile.
        /// </summary>
        [DataMember]
        public string[] MobilePhoneNumberAdditionalList
        { get; set; }

        /// <summary>
        /// Gets or sets the number of the user's fax telephone.
        /// </summary>
        [DataMember]
        public string FaxNumber { get; set; }

        /// <summary>
        /// Filled from otherFacsimileTelephoneNumber.
        /// </summary>
        [DataMember]
        public string[] FaxNumberAdditionalList { get; set; }

        /// <summary>
        /// Gets or sets the number of the user's IP telephone.
        /// </summary>
        [DataMember]
        public string IpPhone { get; set; }

        /// <summary>
        /// Filled from otherIpPhone.
        /// </summary>
        [DataMember]
        public string[] IpPhoneAdditionalList { get; set; }

        /// <summary>
        /// Gets or sets unstructured telephone notes for the user.
        /// </summary>
        [DataMember]
        public string PhoneNotes { get; set; }

        /// <summary>
        /// Gets or sets the user's job title.
        /// </summary>
        [DataMember]
        public string OrganizationTitle { get; set; }

        /// <summary>
        /// Gets or sets the user's department.
        /// </summary>
        [DataMember]
        public string OrganizationDepartment { get; set; }

        /// <summary>
        /// Gets or sets the name of the user's company.
        /// </summary>
        [DataMember]
        public string Company { get; set; }

        /// <summary>
        /// Gets or sets the user's manager.
        /// </summary>
        [DataMember]
        public string Manager { get; set; }

        /// <summary>
        /// Gets or sets the employee number for the user.
        /// </summary>
        [DataMember]
        public string EmployeeNumber { get; set; }

        /// <summary>
        /// Gets or sets the string that describes the user's employee type.
        /// </summary>
        [DataMember]
        public string EmployeeType { get; set; }

        public string[] AdditionalAttributeNames
        {
            set
            {
                this._additionalAttributeNames = value;
            }
        }

    }

    /// <summary>
    /// Marked Serializable, while the base class uses DataContract.
    /// </summary>
    [Serializable]
    public class ActiveDirectoryUser : ActiveDirectoryMember
    {

       

        public ActiveDirectoryUser() { }
        /// <summary>
        /// Calls the two-argument base constructor, so a user is always built with every property
        /// loaded, and group ids are resolved when a server is given.
        /// </summary>
        public ActiveDirectoryUser(ResultPropertyCollection Collection, PortableActiveDirectoryServerRegistation server) :base(Collection, server)
        {

        }
    }
}
