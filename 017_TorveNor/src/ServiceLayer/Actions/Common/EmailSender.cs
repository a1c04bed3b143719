/*
 * Declares a callback that receives the user context, entity id and SimpleEmail, named for use
 * after an email is sent.
 */
using TorveNor.Utilities;
using TorveNor.Design.Properties;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Design.Properties.Attributes;

namespace TorveNor.ServiceLayer.Actions.Common
{
    public delegate void AfterEmailSentDelegate(AbstractUserContext userContext, string entityId, SimpleEmail email);
}
