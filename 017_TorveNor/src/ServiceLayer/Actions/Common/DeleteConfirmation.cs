/*
 * Declares delegates for delete actions: three parameterless ones that each return an object, and
 * a check that takes a user context and an entity id and returns a string.
 */
using System.Resources;
using TorveNor;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Actions;
using TorveNor.Utilities;
using TorveNor.ServiceLayer.Actions.Common;
using TorveNor.Data.ORMapper;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.ServiceLayer.Services.Folder;

using System.Web;
using TorveNor.Design.Properties;

namespace TorveNor.ServiceLayer.Actions.Common
{
    public delegate object GetValueDelegate();
    public delegate object GetObjectToDeleteValueDelegate();
    public delegate object GetObjectToKeepValueDelegate();

    public delegate string CheckCanBeDelete(AbstractUserContext userContext, string entityID);
}
