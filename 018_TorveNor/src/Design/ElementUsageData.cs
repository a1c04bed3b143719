/*
 * Data-contract record holding a target entity id and a role as two strings, both serialized as
 * data members through plain backing fields.
 */
using System;
using System.Runtime.Serialization;

namespace TorveNor.Design
{
    [DataContract]
    public class ElementUsageData
    {
        private String toEntityId;

        [DataMember]
        public String ToEntityId
        {
            get { return toEntityId; }
            set { toEntityId = value; }
        }

        private String role;

        [DataMember]
        public String Role
        {
            get { return role; }
            set { role = value; }
        }
    }
}
