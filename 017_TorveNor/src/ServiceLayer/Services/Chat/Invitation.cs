/*
 * Stored chat invitation pairing its primary key, the invitation id, with the value it was sent
 * to; both fields are marked writable for export and exposed as data-contract properties.
 */
using TorveNor.Data.ORMapper;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Utilities;
using System.Runtime.Serialization;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Services.Administration;

namespace TorveNor.ServiceLayer.Services.Chat
{
    [Writable]
    [Exportable]
    [ORMEntity]
    [DataContract]
    public class Invitation : BaseORMEntity
    {
        /// <summary>
        /// Nothing here generates the id; whoever creates the invitation must assign it.
        /// </summary>
        [WritableValue]
        [ORMPrimaryKeyField]
        private string invitationId;

        [WritableValue]
        [ORMField]
        private string invitedTo;

        public Invitation()
        { }

        [DataMember]
        public string InvitationId
        {
            get { return invitationId; }
            set { invitationId = value; }
        }

        [DataMember]
        public string InvitedTo
        {
            get { return invitedTo; }
            set { invitedTo = value; }
        }

    }
}
