/*
 * Offers a "New Rule/Flow Set" create action on folders whose behavior is a designer project
 * folder, and builds the rule set once the user enters a name. Initialize registers the factory
 * for Folder entities, and GetActions returns either the action or an empty array. The action's
 * callback passes the target folder id and the name to CreateFlowSet, which creates a child
 * folder, attaches default rule set data and saves it. It then notifies the account's clients and
 * navigates to the new folder.
 */
using System.Xml.Serialization;
using Decisions.FlowSets;
using TorveNor.Data.ORMapper;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Actions;
using TorveNor.ServiceLayer.Actions.Common;
using TorveNor.ServiceLayer.Services.ClientEvents;
using TorveNor.ServiceLayer.Services.Folder;

namespace TorveNor.Design.Flow.RuleSet
{
    class FlowSetActionFactory : IEntityActionFactory, IInitializable
    {
        public BaseActionType[] GetActions(ServiceLayer.Utilities.AbstractUserContext userContext, EntityActionType[] actionTypes, IPlatformEntity target, string entityId)
        {
            // Any other target gets an empty array rather than null, whether it is not a folder or
            // is a folder with another behavior.
            if (target is Folder && (target as Folder).GetFolderBehavior() is DesignerProjectFolder)
                return new BaseActionType[]
                {
                    new GetStringAction("New Rule/Flow Set", string.Empty, Constants.ACTION_CATEGORY_CREATE_RULE, (context, folderId, name) =>
                    {
                        CreateFlowSet(context, folderId, name);
                    }, "Create Rule/Flow Set", "Name", "", GetTextType.RequiredText)
                    { Order = 4, OkActionName = "CREATE", CancelActionName = null, DisplayType = ActionDisplayType.None, Filtered = true }
                };
            else
                return new BaseActionType[0];
        }

        internal static string CreateFlowSet(ServiceLayer.Utilities.AbstractUserContext userContext, string entityid, string name)
        {
            // Whitespace-only names are rejected as well as null or empty ones, before any folder
            // is created.
            if (string.IsNullOrWhiteSpace(name))
                throw new System.ArgumentNullException("name");

            // A fresh GUID string goes in with the name, the template behavior's full type name
            // and the parent id. The id the service returns is the one every later step uses.
            string newFolderId = FolderService.Instance.CreateSubFolder(userContext, System.Guid.NewGuid().ToString(), name, typeof(FlowSetTemplateFolderBehavior).FullName, entityid);

            // The rule set's settings and inputs live in its folder's extension data, which the
            // designer and the rule set code read; a new rule set starts with the defaults.
            Folder folder = FolderService.Instance.GetByID(userContext, newFolderId);
            folder.ExtensionData = new FlowSetTemplateFolderData();
            FolderService.Instance.Save(userContext, folder);

            // The event goes to the acting user's account and names both the new folder and its
            // parent.
            ClientEventsService.SendEvent(userContext.GetAccount().AccountID, FolderMessage.FolderChangeEventId, new FolderAddedMessage()
            {
                FolderId = newFolderId,
                ParentFolderId = entityid,
                TreeStructureImpact = true
            });

            PortalNavigationMessage.SendMe(newFolderId, null, userContext);

            return newFolderId;
        }

        public void Initialize()
        {
            // Registration ties this factory to every Folder, so GetActions itself must filter by
            // folder behavior.
            EntityActionFactoriesHolder.GetInstance().RegisterObjectForType(typeof(TorveNor.ServiceLayer.Services.Folder.Folder), this);
        }
    }
}
