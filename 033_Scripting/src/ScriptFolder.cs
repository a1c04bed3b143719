/*
 * Defines the behavior of the system folder that holds scripts. Initialize makes sure a folder
 * with the fixed id exists under the integrations folder, creating it or moving it back there.
 * GetFolderActions limits that folder's actions to the proposed "Manage" ones plus one that adds a
 * new ScriptStorage.
 */
using System.Collections.Generic;
using System.Linq;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.ServiceLayer.Actions;
using TorveNor.ServiceLayer.Actions.Common;
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.ServiceLayer.Services.ContextData;
using TorveNor.Data.ORMapper;

namespace Scripting
{
    public class ScriptFolder : DefaultFolderBehavior, ISystemFolderBehavior
    {
        private static string FOLDER_ID = "SCRIPTS_FOLDER_ID"; 
        public ScriptFolder()
        {
        }
        public override BaseActionType[] GetFolderActions(Folder folder, BaseActionType[] proposedActions,
                                                            EntityActionType[] types)
        {
            List<BaseActionType> result = new List<BaseActionType>();
            // Every proposed action outside the Manage category is dropped.
            result.AddRange(proposedActions.Where(a => a.Category == "Manage"));

            result.Add(new AddEntityAction(typeof(ScriptStorage), "Add Script", "", "Add Script"));

            return result.ToArray();
        }

        public void Initialize()
        {
            ORM<Folder> mgr = new ORM<Folder>();
            Folder root = mgr.Fetch(FOLDER_ID, false, false);

            if (root == null)
            {
                root = new Folder();
                root.FolderID = FOLDER_ID;
                root.EntityName = "Code Scripts";
                root.EntityFolderID = "INTEGRATIONS FOLDER";
                // Recording this class's full name ties the new folder to this behavior.
                root.FolderBehaviorType = this.GetType().FullName;
                FolderService.Instance.Save(new SystemUserContext(), root);
            }
            else if (root.EntityFolderID != "INTEGRATIONS FOLDER")
            {
                // An existing folder with a different parent is moved back and stored directly
                // through the ORM instead of through the folder service.
                root.EntityFolderID = "INTEGRATIONS FOLDER";
                mgr.Store(root);
            }
        }
    }
}
