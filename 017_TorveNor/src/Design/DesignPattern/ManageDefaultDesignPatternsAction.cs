/*
 * Edit-style action that lets a user pick a folder's default design patterns and applies the
 * difference to the stored defaults on Save. The editor object starts from the folder's current
 * defaults. On OK, removals are processed before additions. No cancel action is offered.
 */
using System.Runtime.Serialization;
using TorveNor.Design.Flow;
using TorveNor.ServiceLayer.Actions;
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.ServiceLayer.Actions.Common;

namespace TorveNor.Design.DesignPattern
{
    [DataContract]
    public class ManageDefaultDesignPatternsAction : EditObjectAction
    {
        public ManageDefaultDesignPatternsAction(Folder designerFolder) 
            : base(typeof(ManageDesignPatternsObject),
                  "Manage Default Design Patterns",
                  "Manages the list of default design patterns for the folder",
                  "Manage",
                  "Manage Default Design Patterns",
                  () => new ManageDesignPatternsObject(DesignPatternUtils.GetDefaultDesignPatternsForFolder(designerFolder.FolderID)), (_, obj) =>
                              ManageDefaultDesignPatternsObject((ManageDesignPatternsObject) obj, designerFolder))
        {
            OkActionName = "Save";
            CancelActionName = null;
        }

        /// <summary>
        /// If defaults A and B are edited to B and C, A is unset, then C is set, and B is left
        /// untouched.
        /// </summary>
        private static void ManageDefaultDesignPatternsObject(ManageDesignPatternsObject obj, Folder designerFolder)
        {
            foreach (DeclaredInterface removedPattern in obj.GetRemovedPatterns())
            {
                DesignPatternUtils.UnSetPatternDefaultForFolder(removedPattern, designerFolder.FolderID);
            }

            foreach (DeclaredInterface addedPattern in obj.GetAddedPatterns())
            {
                DesignPatternUtils.SetPatternDefaultForFolder(addedPattern, designerFolder.FolderID);
            }
        }
    }
}
