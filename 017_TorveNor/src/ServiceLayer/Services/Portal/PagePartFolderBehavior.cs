/*
 * Gives page part folders their own actions. A folder keeps only its navigation actions and adds
 * an editor for a new page part, which is stored when that editor is confirmed. These folders are
 * kept out of the tree view.
 */
using TorveNor;
using TorveNor.ServiceLayer.Actions;
using TorveNor.ServiceLayer.Actions.Common;
using TorveNor.ServiceLayer.Services.Administration;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Utilities;
using TorveNor.ServiceLayer.Services.Folder;
using System.Linq;
using TorveNor.Design.Properties;

namespace TorveNor.ServiceLayer.Services.Portal
{
    public class PagePartFolderBehavior : DefaultFolderBehavior
    {
        public override TorveNor.ServiceLayer.Actions.BaseActionType[] GetFolderActions(TorveNor.ServiceLayer.Services.Folder.Folder folder, TorveNor.ServiceLayer.Actions.BaseActionType[] proposedActions, TorveNor.ServiceLayer.Actions.EntityActionType[] types)
        {
            // A new unsaved entity is built each time the actions are requested and placed in this
            // folder. It is stored only through EditComplete.
            PagePartEntity newPart = new PagePartEntity();
            newPart.EntityFolderID = folder.FolderID;
            var context = new BlenderContextProvider();
            context.AddProvider(new ReflectionContextProvider(newPart));
            context.AddProvider(new ReflectionContextProvider(newPart.PagePartSettings));
            // Of the proposed actions, only NavigateToFolderAction instances are kept, and they
            // come before the add action.
            return proposedActions.Where(a => a is NavigateToFolderAction)
                .ToArray()
                .Concat(new BaseActionType[] { new EditProviderAction("Add Page Part Data", context, EditComplete) { OkActionName = "ADD PAGE DATA", CancelActionName = null } }).ToArray();
        }

        private void EditComplete(IContextProvider sender, ContextProviderEditCompleteEventArgs args)
        {
            if (args.Result == EditCompleteType.Canceled)
            {
                return;
            }
            var blender = sender as BlenderContextProvider;
            // Finds the entity among the blended providers by its target type, since the sender
            // carries both the entity and its settings object.
            var reflect = blender.GetProviders().OfType<ReflectionContextProvider>().FirstOrDefault(pp => pp.Target is PagePartEntity) ;
            PagePartEntity part = reflect.Target as PagePartEntity;
            part.Store();
        }

        public override bool? ShowInTreeView()
        {
            return false;
        }

        public override string GetFolderShortTypeName(TorveNor.ServiceLayer.Services.Folder.Folder f)
        {
            return "Page Part Data";
        }
    }

}
