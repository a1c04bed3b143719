/*
 * Shared base for the directory entities. It holds identifying and descriptive strings, each
 * marked as a data member so derived types serialize them, and fills the common ones from a search
 * result.
 */
using System.DirectoryServices;
using System.Runtime.Serialization;

namespace ActiveDirectory
{
    [DataContract]
    public abstract class ADEntity
    {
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
        public ADEntity() { }
        /// <summary>
        /// Path and DN both take the result's path here; ADUser's search constructor later replaces
        /// DN with distinguishedname.
        /// </summary>
        public ADEntity(SearchResult adSearchResult)
        {
            this.Path = adSearchResult.Path;
            this.DN = adSearchResult.Path;

            this.Name = ActiveDirectoryMethods.GetPropertyFromSearchResult(adSearchResult, "name");
            this.SN = ActiveDirectoryMethods.GetPropertyFromSearchResult(adSearchResult, "sn");
        }
    }
}
