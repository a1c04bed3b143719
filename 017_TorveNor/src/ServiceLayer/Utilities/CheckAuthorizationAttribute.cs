/*
 * Authorization attribute that delegates the decision to a supplied method and throws
 * UserNotAuthorizedException when that method returns false.
 */
#region using



#endregion

namespace TorveNor.ServiceLayer.Utilities
{
    public class CheckAuthorizationAttribute : AbstractCheckAuthorizationAttribute
    {
        /// <summary>
        /// The delegate receives the same context and rights that CheckAuthorization gets, and its
        /// bool return decides the outcome.
        /// </summary>
        public CheckAuthorizationAttribute(InvokeIsAuthorizedMethod authorizationMethod)
        {
            this.authorizationMethod = authorizationMethod;
        }

        public CheckAuthorizationAttribute()
        {
        }

        public override void CheckAuthorization(AbstractUserContext context, AbstractModuleRights right)
        {
            if (!this.authorizationMethod.Invoke(context, right))
            {
                throw new UserNotAuthorizedException();
            }
        }

        #region Fields

        private InvokeIsAuthorizedMethod authorizationMethod;

        #endregion

        #region Delegates

        /// <summary>
        /// Signature of the check: true grants access, false makes CheckAuthorization throw.
        /// </summary>
        public delegate bool InvokeIsAuthorizedMethod(AbstractUserContext context, AbstractModuleRights right);

        #endregion
    }
}
