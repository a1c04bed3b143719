/*
 * Serializable record describing one resource during checkout. It holds flags (new, deleted,
 * updated, use local version), an action string, name and type names, the id, the server and local
 * revision ids, and the path. All of these are public fields.
 */
using System;
using System.Runtime.Serialization;

using TorveNor;
using TorveNor.ServiceLayer;

namespace Decisions.DesignerRepository.Client
{
    [DataContract]
    public class ResourceCheckoutInfo
    {
        [DataMember]
        public bool IsNew;

        [DataMember]
        public bool IsDeleted;

        [DataMember]
        public bool IsUpdated;

        [DataMember]
        public bool UseLocalVersion;    
        
        [DataMember]
        public string Action;
        
        [DataMember]
        public string Name;

        [DataMember]
        public string TypeName;

        [DataMember]
        public string ShortTypeName;

        [DataMember]
        public string Id;

        [DataMember]
        public string ServerRevisionId;

        [DataMember]
        public string LocalRevisionId;

        [DataMember]
        public string Path;
    }
}
