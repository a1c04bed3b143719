using System.Globalization;
using RalroRel.Helpers;
using TorveNor.ServiceLayer.Utilities;

namespace RalroRel.Models
{
    /// <summary>
    /// Gives the culture of the current user.
    /// </summary>
    public class CultureInfoModel
    {
        private readonly ContextHolder contextHolder;

        public CultureInfoModel(ContextHolder contextHolder)
        {
            this.contextHolder = contextHolder;
        }

        /// <summary>
        /// The culture of the current user's account (else the instance default culture, with the
        /// portal's number format), see AbstractUserContext.GetUserCulture. Null when there is no user.
        /// </summary>
        public CultureInfo GetUserCulture()
        {
            AbstractUserContext userContext = contextHolder.GetCurrentUserContext();
            return userContext?.GetUserCulture();
        }
    }
}
