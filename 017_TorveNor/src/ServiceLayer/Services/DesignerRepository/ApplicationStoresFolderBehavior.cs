/*
 * Cuts a folder's actions down to navigation plus one editor that creates an app store
 * configuration bound to that folder, and hides the folder from the tree view. GetFolderActions
 * wraps a new AppStoreConfiguration in a reflection provider inside a blender provider, and
 * EditComplete later pulls that same object back out of the sender and stores it.
 */
using Decisions.DesignerRepository;
using TorveNor.Data.ORMapper;
using TorveNor.Design.Properties;
using TorveNor.ServiceLayer.Actions;
using TorveNor.ServiceLayer.Actions.Common;
using TorveNor.ServiceLayer.Services.Folder;
using System.Linq;
namespace TorveNor.ServiceLayer.Services.DesignerRepository
{
    using Folder = TorveNor.ServiceLayer.Services.Folder.Folder;

    public class ApplicationStoresFolderBehavior : DefaultFolderBehavior
    {
        public override BaseActionType[] GetFolderActions(Folder folder, BaseActionType[] proposedActions, EntityActionType[] types)
        {
            AppStoreConfiguration appStoreConfig = new AppStoreConfiguration
            {
                EntityFolderID = folder.FolderID
            };
            BlenderContextProvider blenderContextProvider = new BlenderContextProvider();
            blenderContextProvider.AddProvider(new ReflectionContextProvider(appStoreConfig));

            // Only NavigateToFolderAction entries survive from the proposed list, and the editor
            // is appended after them; its Cancel name is null, so OK is labelled "SAVE".
            return proposedActions.Where(a => a is NavigateToFolderAction).ToArray()
                .Concat(new BaseActionType[] {
                    new EditProviderAction("Add App Store Settings", null, null, blenderContextProvider, EditComplete)
                    {
                        OkActionName = "SAVE",
                        CancelActionName= null
                    }
                    }).ToArray();
        }

        void EditComplete(IContextProvider sender, ContextProviderEditCompleteEventArgs args)
        {
            if(args.Result == EditCompleteType.Canceled)
                return;

            // The configuration is found again by looking for the reflection provider whose target
            // is an AppStoreConfiguration, which is the one GetFolderActions added.
            var target = ((sender as BlenderContextProvider).GetProviders().OfType<ReflectionContextProvider>().FirstOrDefault(pp => pp.Target is AppStoreConfiguration))?.Target as AppStoreConfiguration;

            target.Store();
        }

        public override bool? ShowInTreeView()
        {
            return false;
        }

        public override string GetFolderShortTypeName(Folder f)
        {
            return "App Store Settings";
        }
    }
}
