/*
 * Organizational-unit entity built from a search result on top of the base fields; its creation
 * time is kept as text, and OU takes the entry's cn value.
 */
using System.DirectoryServices;
using System.Runtime.Serialization;

namespace ActiveDirectory
{
    [DataContract]
    public class ADOrgUnit : ADEntity
    {
        public ADOrgUnit() { }

        public ADOrgUnit(SearchResult x)
            : base(x)
        {
            this.WhenCreated = ActiveDirectoryMethods.GetPropertyFromSearchResult(x, "whencreated");
            this.OU = ActiveDirectoryMethods.GetPropertyFromSearchResult(x, "cn");
        }

        [DataMember]
        public string WhenCreated { get; set; }
        [DataMember]
        public string OU { get; set; }
    }
}
