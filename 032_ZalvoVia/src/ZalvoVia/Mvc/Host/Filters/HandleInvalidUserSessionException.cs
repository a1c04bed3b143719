/*
 * Exception filter that answers framework faults with error code 30000 or 30003 by logging them at
 * debug level and returning an HTTP 401 result.
 */
using System.ServiceModel;
using System.Web.Mvc;
using TorveNor;
using TorveNor.ServiceLayer.Utilities;

namespace ZalvoVia.Mvc.Host.Filters
{
    public class HandleInvalidUserSessionException : HandleWelnoNoFrameworkFault
    {
        public override bool OnFrameworkFault(ExceptionContext filterContext, FaultException<FrameworkFault> frameworkFault)
        {

            switch (frameworkFault.Detail.ErrorCode)
            {
                case 30000:
                case 30003:
                    new Log("CannotUsePortal").LogDebug(this,"Invalid Session, we are signing it out: {0}", frameworkFault.Detail.ToString());
                    filterContext.ExceptionHandled = true;
                    filterContext.Result = new HttpUnauthorizedResult();
                    return true;
            }
            // Returning false for any other code lets the base filter render its generic error
            // page.
            return false;
        }
    }
}
