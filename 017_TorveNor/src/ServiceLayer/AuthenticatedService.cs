/*
 * Builds the user contexts callers use to reach services: a session context opened from a user id
 * and password, the bare password context, or a guest context.
 */
using TorveNor.ServiceLayer.Services.Session;
using TorveNor.ServiceLayer.Utilities;

namespace TorveNor.ServiceLayer
{
    public class AuthenticatedService : IAuthenticatedService
    {
        public SessionUserContext GetSessionUserContext(string userId, string password)
        {
            PasswordCredentialsUserContext passUserContext = new PasswordCredentialsUserContext()
            {
                UserID = userId,
                Password = password
            };

            var sessionUserContext = new SessionUserContext();
            // The password context only carries the credentials. The session value comes from
            // SessionService for them, and the returned context holds that value, not the
            // password.
            sessionUserContext.SessionValue = SessionService.GetInstance().GetSessionForUserContext(passUserContext, true);
            return sessionUserContext;
        }

        public PasswordCredentialsUserContext GetPasswordUserContext(string userId, string password)
        {
            PasswordCredentialsUserContext passUserContext = new PasswordCredentialsUserContext()
            {
                UserID = userId,
                Password = password
            };
            return passUserContext;
        }

        public GuestUserContext GetGuestUserContext()
        {
            GuestUserContext guestUserContext = new GuestUserContext();
            return guestUserContext;
        }


    }
}
