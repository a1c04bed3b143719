/*
 * Base for authorization attributes; each one given a user context and module rights throws to
 * deny access.
 */
using System;

namespace TorveNor.ServiceLayer.Utilities
{
    public abstract class AbstractCheckAuthorizationAttribute : System.Attribute
    {
        public abstract void CheckAuthorization(AbstractUserContext context, AbstractModuleRights right);
    }
}
