/*
 * Configures an entity picker limited to groups, rooted at "GROUPS FOLDER", titled "Pick Group"
 * and showing only recent, favorites and root folder shortcuts.
 */
using System.Runtime.Serialization;
using TorveNor.Design.Properties.Attributes;
using TorveNor.ServiceLayer.Services.Accounts;
using TorveNor.ServiceLayer.Utilities;

namespace TorveNor.ServiceLayer.Actions.Common
{
    [DataContract]
    public class SelectGroupAction : SelectEntityAction
    {
        public SelectGroupAction(string name, string description, string category, InvokeServiceParamMethod<string> invokeSelectAccountParamMethod)
            : base(name, description, category, new[] {typeof(Group).FullName}, "GROUPS FOLDER", invokeSelectAccountParamMethod)
        {
            Title = "Pick Group";

            ShowFolders = PickerFolders.Recent | PickerFolders.Favorites | PickerFolders.Root;
        }
    }
}
