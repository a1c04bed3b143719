/*
 * Database entity that links an OpenID id token to one platform session row, so logout can later
 * find the token by session id.
 */
using TorveNor.Data.ORMapper;
using TorveNor.ServiceLayer.Services.Session;
using System;

namespace Decisions.OpenId.Service
{
    [ORMEntity]
    public class OpenIdSessionInfo: BaseORMEntity
    {
        [ORMPrimaryKeyField]
        // name is id because thats what the original table had
        private string id;

        /// <summary>
        /// Raw id token, later sent as id_token_hint at logout.
        /// </summary>
        [ORMField(typeof(TextFieldConverter))]
        public string id_token;

        // currently shares logic with SsoKeyPair, but i would rather have sep table so we have one table managed by one plugin
        private ORMRelationship<SessionDataStorage> sessionDataStorage = new ORMRelationship<SessionDataStorage>("session_id", ORMRelationshipType.ManyToOne);
        /// <summary>
        /// Stored through the session_id column, which logout lookups query on.
        /// </summary>
        public SessionDataStorage SessionDataStorage

        {
            get
            {
                return sessionDataStorage.Value;
            }

            set 
            { 
                sessionDataStorage.Value = value; 
            }
        }

        /// <summary>
        /// Every new record gets a fresh GUID key, so storing twice for one session adds a second
        /// row rather than replacing the first.
        /// </summary>
        public OpenIdSessionInfo() 
        {
            this.id = System.Guid.NewGuid().ToString();
        }
    }
}
