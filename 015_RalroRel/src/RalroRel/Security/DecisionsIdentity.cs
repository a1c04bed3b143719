using System.Collections.Generic;
using System.Security.Claims;
using RalroRel.Security;
using TorveNor.ServiceLayer.Utilities;

namespace RalroRel.Security
{
    /// <summary>
    /// This Identity class exposes the UserContext
    /// </summary>
    public class DecisionsIdentity : ClaimsIdentity
    {
        /// <summary>
        /// canBeLocked defaults to true. It can only be set here, since CanBeLocked has no setter.
        /// </summary>
        public DecisionsIdentity(IEnumerable<Claim> claims, string authenticationType, AbstractUserContext userContext, bool canBeLocked = true) : base(claims, authenticationType)
        {
            this.userContext = userContext;
            this.canBeLocked = canBeLocked;
        }

        private AbstractUserContext userContext;
        public AbstractUserContext UserContext
        {
            get { return userContext; }
            // The context is mutable after construction, unlike CanBeLocked.
            set { userContext = value; }
        }

        private bool canBeLocked = true;
        public bool CanBeLocked
        {
            get { return canBeLocked; }
        }
    }
}
