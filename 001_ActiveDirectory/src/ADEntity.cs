/*
 * Base data contract for directory entities: the search-result constructor fills path, name and
 * surname, and each subclass chains to it before reading its own attributes.
 */
using System.DirectoryServices;
using System.Runtime.Serialization;

namespace ActiveDirectory
{
    [DataContract]
    public abstract class ADEntity
    {
        public ADEntity()
        {
        }

        public ADEntity(SearchResult adSearchResult)
        {
            Path = adSearchResult.Path;
            // Holds the result's LDAP path, not the distinguishedName attribute; ADUser replaces
            // it with that attribute afterwards.
            DN = adSearchResult.Path;
            Name = ActiveDirectoryMethods.GetPropertyFromSearchResult(adSearchResult, "name");
            SN = ActiveDirectoryMethods.GetPropertyFromSearchResult(adSearchResult, "sn");
        }

        [DataMember]
        public string DN { get; set; }

        [DataMember]
        public string CN { get; set; }

        [DataMember]
        public string SN { get; set; } 

        [DataMember]
        public string Path { get; set; }

        [DataMember]
        public string Name { get; set; }

        [DataMember]
        public string Description { get; set; }
    }
}
