/*
 * Returns the instance name of the current request's DecisionsPrincipal identity. It returns null
 * when there is no request, no user, or a principal of another type.
 */
using System.Web;

namespace ZalvoVia.Security
{
    public class InstanceHolder
    {
        public static string GetCurrentInstanceName()
        {
            if (HttpContext.Current != null && HttpContext.Current.User != null && HttpContext.Current.User is DecisionsPrincipal)
            {
                DecisionsIdentity id = (DecisionsIdentity)((DecisionsPrincipal)HttpContext.Current.User).Identity;
                return id.InstanceName;
            }
            return null;
        }
    }
}
