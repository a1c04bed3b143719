/*
 * Maps one stored row of the "client_identity" table to an entity the ORM reads and writes through
 * its private fields. The public properties expose those fields for data-contract serialization.
 * The entity offers no actions.
 */
using System.Runtime.Serialization;
using TorveNor.Data.ORMapper;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.ServiceLayer.Actions;
using TorveNor.ServiceLayer.Utilities;

namespace TorveNor.ServiceLayer.Services.Agent
{
    /// <summary>
    /// The identity a computer running an agent reported: its name (EntityName), address, MAC,
    /// UUID and public key. State tells whether a conflicting newer identity was accepted
    /// ("Updated") or rejected ("Conflict Rejected").
    /// </summary>
    [ORMEntity("client_identity")]
    [Writable]
    [DataContract]
    public class ClientIdentity : AbstractEntity
    {
        /// <summary>
        /// The primary key; both the ORM and the writable-value storage work on these private
        /// fields, not on the properties.
        /// </summary>
        [WritableValue]
        [ORMPrimaryKeyField]
        private string clientIdentityId;

        [WritableValue]
        [ORMField]
        private string iPAddress;

        [WritableValue]
        [ORMField]
        private string mACAddress;

        [WritableValue]
        [ORMField]
        private string uUID;

        /// <summary>
        /// Holds a free string; the values named in the summary are not enforced by this class.
        /// </summary>
        [WritableValue]
        [ORMField]
        private string state;

        [WritableValue]
        [ORMField]
        private string publicKeyString;

        [DataMember]
        public string ClientIdentityId
        {
            get { return this.clientIdentityId; }
            set { this.clientIdentityId = value; }
        }

        [DataMember]
        public string IPAddress
        {
            get { return this.iPAddress; }
            set { this.iPAddress = value; }
        }

        [DataMember]
        public string MACAddress
        {
            get { return this.mACAddress; }
            set { this.mACAddress = value; }
        }

        [DataMember]
        public string UUID
        {
            get { return this.uUID; }
            set { this.uUID = value; }
        }

        [DataMember]
        public string State
        {
            get { return this.state; }
            set { this.state = value; }
        }

        [DataMember]
        public string PublicKeyString
        {
            get { return this.publicKeyString; }
            set { this.publicKeyString = value; }
        }

        /// <summary>
        /// Returns an empty array for every context and set of types, so no action is ever offered
        /// on a client identity.
        /// </summary>
        public override BaseActionType[] GetActions(AbstractUserContext userContext, EntityActionType[] types)
        {
            return new BaseActionType[0];
        }
    }
}
