/*
 * Configures an entity picker for assignment role types rooted at a fixed folder, with a title and
 * a reduced set of folder shortcuts.
 */
using System.Runtime.Serialization;
using TorveNor.Design.Properties.Attributes;
using TorveNor.ServiceLayer.Actions.Handlers;
using TorveNor.ServiceLayer.Services.Assignments;
using TorveNor.ServiceLayer.Utilities;

namespace TorveNor.ServiceLayer.Actions.Common
{
    [DataContract]
    public class SelectAssignmentRoleTypeAction : SelectEntityAction
    {
        public SelectAssignmentRoleTypeAction(string name, string description, string category, InvokeServiceParamMethod<string> invokeSelectAssignmentRoleTypeParamMethod)
            : base(name, description, category, new[] {typeof(AssignmentRoleType).FullName}, "ASSIGNMENT ROLE TYPES FOLDER", invokeSelectAssignmentRoleTypeParamMethod)
        {
            Title = "Pick Assignment Role";
            // Only recent, favorites and root shortcuts are shown instead of the default set.
            ShowFolders = PickerFolders.Recent | PickerFolders.Favorites | PickerFolders.Root;
        }
    }
}
