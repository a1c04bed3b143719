/*
 * Persists a session's OpenID id token for logout. Each entry gets a new GUID key, keeps the raw
 * token as text and links to the session data record.
 */
using System;
using TorveNor.Data.ORMapper;
using TorveNor.ServiceLayer.Services.Session;

namespace Decisions.OpenId.Service
{
    

    [ORMEntity]
    public class OpenIdSessionInfo: BaseORMEntity
    {
        [ORMPrimaryKeyField]
        string id;
        public OpenIdSessionInfo()
        {
            id = Guid.NewGuid().ToString();
        }

        [ORMField(typeof(TextFieldConverter))]
        public string id_token;
        
        /// <summary>
        /// GetEndSessionEndpointUrl filters on the relationship's session_id field to find a
        /// session's entry.
        /// </summary>
        private ORMRelationship<SessionDataStorage> sessionDataStorage = new("session_id",
                                                                            ORMRelationshipType.KeyContained,
                                                                            false);
        public SessionDataStorage SessionDataStorage
        {
            get => sessionDataStorage.Value;
            set => sessionDataStorage.Value = value;
        }
    }
}
