/*
 * A directory group as a search returns it: the base fields plus the lastUSN attribute, read as a
 * string.
 */
using System.Runtime.Serialization;
using System.DirectoryServices;

namespace ActiveDirectory
{
    [DataContract]
    public class ADGroup : ADEntity
    {
        public ADGroup()
        { }

        public ADGroup(SearchResult adSearchResult) : base(adSearchResult)
        {
            this.LastUSN = ActiveDirectoryMethods.GetPropertyFromSearchResult(adSearchResult, "lastUSN");
        }

        [DataMember]
        public string LastUSN { get; set; }
    }
}
