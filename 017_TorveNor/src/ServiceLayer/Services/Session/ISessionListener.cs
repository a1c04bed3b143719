/*
 * Callbacks for session creation and removal, keyed by session and account ids, with a logout flag
 * on removal.
 */
namespace TorveNor.ServiceLayer.Services.Session
{
    public interface ISessionListener
    {
        void SessionCreated(string sessionId, string accountId);
        void SessionRemoved(string sessionId, string accountId, bool userLogout);
    }
}
