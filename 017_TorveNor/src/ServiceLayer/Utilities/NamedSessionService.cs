using System.Linq;
using TorveNor.Data.ORMapper;
using TorveNor.Utilities;

namespace TorveNor.ServiceLayer.Utilities
{
    /// <summary>
    /// Named sessions: stored NamedSession entities, and the session ids ("NS-" plus the named
    /// session's id) under which NamedSessionHandler lets a caller act as the session's account.
    /// </summary>
    [AutoRegisterService("NamedSessionService", typeof(INamedSessionService))]
    public class NamedSessionService : INamedSessionService
    {
        private const string NAMED_SESSION_PREFIX = "NS-";

        private static readonly ORM<NamedSession> orm = new ORM<NamedSession>();

        public static NamedSessionService Instance => ServicesHolder.GetService(() => new NamedSessionService());

        public NamedSession GetById(AbstractUserContext userContext, string namedSessionId)
        {
            if (string.IsNullOrEmpty(namedSessionId))
            {
                return null;
            }
            return orm.Fetch(namedSessionId);
        }

        public NamedSession[] GetAllNamedSession(AbstractUserContext userContext)
        {
            return orm.Fetch();
        }

        /// <summary>
        /// The session id of the named session whose name is the given value; null when there is none.
        /// </summary>
        public string GetSessionIdByValue(AbstractUserContext userContext, string value)
        {
            if (string.IsNullOrEmpty(value))
            {
                return null;
            }
            NamedSession session = orm.Fetch(new FieldWhereCondition("entity_name", QueryMatchType.Equals, value)).FirstOrDefault();
            return session == null ? null : NAMED_SESSION_PREFIX + session.NamedSessionId;
        }

        /// <summary>
        /// The session id of the named session with the given id; null when there is none.
        /// </summary>
        public string GetSessionIdByNamedSessionId(AbstractUserContext userContext, string namedSessionId)
        {
            NamedSession session = GetById(userContext, namedSessionId);
            return session == null ? null : NAMED_SESSION_PREFIX + session.NamedSessionId;
        }

        public void DeleteNamedSession(AbstractUserContext userContext, string namedSessionId)
        {
            orm.Delete(namedSessionId);
        }
    }
}
