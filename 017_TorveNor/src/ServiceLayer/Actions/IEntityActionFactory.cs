/*
 * Builds the actions for a target entity and its id, for the requested client kinds and one user
 * context.
 */
using System.Xml.Serialization;
using System.IO.Compression;
using TorveNor.Data.ORMapper;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Design.Flow;
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.Utilities;
using TorveNor.Design.Properties.Attributes;

namespace TorveNor.ServiceLayer.Actions
{
    public interface IEntityActionFactory
    {
        /// <summary>
        /// The target and its id are passed separately, so an implementer can use either.
        /// </summary>
        BaseActionType[] GetActions(AbstractUserContext userContext, EntityActionType[] actionTypes, IPlatformEntity target, string entityId);
    }
}
