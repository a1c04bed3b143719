/*
 * An org unit read from a search result: the base fields plus its creation time and the cn
 * attribute, which is stored as OU.
 */
using System.DirectoryServices;
using System.Runtime.Serialization;

namespace ActiveDirectory
{
    [DataContract]
    public class ADOrgUnit : ADEntity
    {
        /// <summary>
        /// ListUsersInOU uses this constructor and sets only Path, to point a searcher at an OU.
        /// </summary>
        public ADOrgUnit()
        {
        }

        public ADOrgUnit(SearchResult x) : base(x)
        {
            WhenCreated = ActiveDirectoryMethods. GetPropertyFromSearchResult(x, "whencreated");
            OU = ActiveDirectoryMethods.GetPropertyFromSearchResult(x, "cn");
        }

        [DataMember]
        public string WhenCreated { get; set; }
        [DataMember]
        public string OU { get; set; }
    }
}
