/*
 * Data contract naming a resource by id, name and path. It also holds a RepositoryResource object
 * that stays out of the serialized form.
 */
using TorveNor.Utilities;
using System.Runtime.Serialization;
using System.Security.Cryptography;

namespace Decisions.DesignerRepository
{
    [DataContract]
    public class ResourceDescription
    {
        [DataMember]
        public string ResourceId { get; set; }

        [DataMember]
        public string ResourceName { get; set; }

        [DataMember]
        public string ResourcePath { get; set; }

        /// <summary>
        /// Not a data member, so the resource object is not serialized. After deserialization it is
        /// null until it is assigned again.
        /// </summary>
        RepositoryResource _resource;
        public RepositoryResource Resource
        {
            get { return _resource; }
            set { _resource = value; }
        }
    }
}
