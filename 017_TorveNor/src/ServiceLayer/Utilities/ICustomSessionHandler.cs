/*
 * Resolves an Account from a session string and exposes an integer Order alongside.
 */
using TorveNor.ServiceLayer.Services.Accounts;

namespace TorveNor.ServiceLayer.Utilities
{
    public interface ICustomSessionHandler
    {
        int Order { get; }
        Account GetAccountFromSession(string session);
    }
}
