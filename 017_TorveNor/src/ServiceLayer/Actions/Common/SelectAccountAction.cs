/*
 * Configures an entity picker limited to accounts, with its own title and a reduced set of folder
 * shortcuts.
 */
using System.Runtime.Serialization;
using TorveNor.Design.Properties.Attributes;
using TorveNor.ServiceLayer.Services.Accounts;
using TorveNor.ServiceLayer.Utilities;

namespace TorveNor.ServiceLayer.Actions.Common
{
    [DataContract]
    public class SelectAccountAction : SelectEntityAction
    {
        /// <summary>
        /// Uses "ACCOUNTS FOLDER" as the root when the caller gives none.
        /// </summary>
        public SelectAccountAction(string name, string description, string category, InvokeServiceParamMethod<string> invokeSelectAccountParamMethod)
            : this(name, description, category, "ACCOUNTS FOLDER", invokeSelectAccountParamMethod)
        {
            
        }

        public SelectAccountAction(string name, string description, string category, string rootFolderId,
                                   InvokeServiceParamMethod<string> invokeSelectAccountParamMethod)
            : base(name, description, category, new[] {typeof (Account).FullName}, rootFolderId, invokeSelectAccountParamMethod)
        {
            Title = "Pick Account";

            // Replaces the default folder set with recent, favorites and root shortcuts only.
            ShowFolders = PickerFolders.Recent | PickerFolders.Favorites | PickerFolders.Root;
        }
    }
}
