/*
 * Checks a password for an account, finds an account from a user id and password, and checks a
 * user context. PasswordsMaintainedInSystem exposes a flag alongside these.
 */
using System;
using TorveNor.ServiceLayer.Services.Accounts;

namespace TorveNor.ServiceLayer.Utilities
{
    public interface IPasswordHandler
    {
        Boolean IsPasswordValid(Account account, string password);
        Boolean PasswordsMaintainedInSystem { get; }
        Account GetAccount(string userId, string password);
        void CheckUserContext(AbstractUserContext context);
    }
}
