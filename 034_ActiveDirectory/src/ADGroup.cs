/*
 * Group entity built from a search result: the base constructor fills path, DN, name and sn, and
 * then the group's lastUSN attribute is read into LastUSN as a string.
 */
using System.DirectoryServices;
using System.Runtime.Serialization;
using TorveNor;
using System.DirectoryServices.AccountManagement;

namespace ActiveDirectory
{
    [DataContract]
    public class ADGroup : ADEntity
    {
        [DataMember]
        public string LastUSN { get; set; }

        public ADGroup() : base() { }

        public ADGroup(SearchResult adSearchResult)
            : base(adSearchResult)
        {
            this.LastUSN = ActiveDirectoryMethods.GetPropertyFromSearchResult(adSearchResult, "lastUSN");
        }
    }
}
