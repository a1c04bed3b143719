/*
 * Wraps an instance name, a user ID and an AbstractUserContext as an IIdentity. It always reports
 * itself as authenticated through "Forms", and its Name is the user ID. UserContextHolder and
 * InstanceHolder read this identity back from the current request's principal. They use it to get
 * the user context and the instance name.
 */
using System.Security.Principal;
using TorveNor.ServiceLayer.Utilities;

namespace ZalvoVia.Security
{
    public class DecisionsIdentity : IIdentity
    {
        /// <summary>
        /// canBeLocked defaults to true when the caller omits it, which matches the field
        /// initializer below.
        /// </summary>
        public DecisionsIdentity(string instanceName, string userID, AbstractUserContext userContext, bool canBeLocked = true)
        {
            this.instanceName = instanceName;
            this.userID = userID;
            this.userContext = userContext;
            this.canBeLocked = canBeLocked;
        }

        private string instanceName;
        private string userID;
        private AbstractUserContext userContext;

        public string AuthenticationType
        {
            get { return "Forms"; }
        }

        public bool IsAuthenticated
        {
            // The value is fixed, so any principal carrying this identity passes the
            // IsAuthenticated check in UserContextHolder.GetCurrentUserContext.
            get { return true; }
        }

        public string Name
        {
            get { return userID; }
        }

        /// <summary>
        /// The context can be replaced after construction. UserContextHolder also changes the
        /// object returned here by setting its ClientEventSessionId.
        /// </summary>
        public AbstractUserContext UserContext
        {
            get
            {
                return userContext;
            }
            set
            {
                userContext = value;
            }
        }

        private bool canBeLocked = true;

        public string InstanceName
        {
            get
            {
                return instanceName;
            }
        }
        public bool CanBeLocked
        {
            get
            {
                return canBeLocked;
            }
        }
    }
}
