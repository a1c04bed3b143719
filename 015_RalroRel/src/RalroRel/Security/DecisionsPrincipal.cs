using TorveNor.ServiceLayer.Utilities;
using System.Security.Claims;

namespace RalroRel.Security
{
    /// <summary>
    /// This Principal uses the DecisionsIdentity, but does not support roles; IsInRole always returns false.
    /// </summary>
    public class DecisionsPrincipal : ClaimsPrincipal
    {
        /// <summary>
        /// Keeps the typed identity so Identity returns the DecisionsIdentity passed in, rather
        /// than the base class's selection among identities.
        /// </summary>
        public DecisionsPrincipal(DecisionsIdentity identity) : base(identity)
        {
            _identity = identity;
        }

        private DecisionsIdentity _identity;
        public override System.Security.Principal.IIdentity Identity
        {
            get
            {
                return _identity;
            }
        }

        /// <summary>
        /// Since the object does not have any roles, this method
        /// will always return false.
        /// </summary>
        /// <param name="role"></param>
        /// <returns></returns>
        public override bool IsInRole(string role)
        {
            // Roles are never granted through this principal, so role-based authorization checks
            // always fail.
            return false;
        }
    }
}
