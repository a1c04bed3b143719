/*
 * Configures an account picker that uses its own client handlers, restricts results with a
 * hosting-account filter and shows no folder shortcuts, starting from the given instance folder.
 */
using System.Runtime.CompilerServices;
using System.Runtime.Serialization;
using TorveNor.Design.Properties.Attributes;

using TorveNor.ServiceLayer.Actions.Handlers;
using TorveNor.ServiceLayer.Services.Accounts;
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.ServiceLayer.Services.SearchFilters;
using TorveNor.ServiceLayer.Utilities;

namespace TorveNor.ServiceLayer.Actions.Common
{
    [DataContract]
    public class SelectHostingAccountAction : SelectEntityAction
    {
        public SelectHostingAccountAction(string name, string description, string category, string instanceFolderId, InvokeServiceParamMethod<string> invokeSelectEntityParamMethod)
            : base(name, description, category, new[] {typeof(Account).FullName}, instanceFolderId, invokeSelectEntityParamMethod)
        {
            SilverLightActionHandler = SilverLightActionHandler.GetDefaultTypeAssemblyQualifiedName("SelectHostingAccountActionHandler");
            MvcActionHandler = new MvcActionHandler("SelectHostingAccountActionHandler", true);

            // The filter is named by full type name; the picker uses it to narrow which accounts
            // appear.
            this.Filters = new[] {typeof (HostingAccountFilter).FullName};

            // With no folder shortcuts, browsing starts only from the instance folder passed in.
            ShowFolders = PickerFolders.None;
        }
    }
}
