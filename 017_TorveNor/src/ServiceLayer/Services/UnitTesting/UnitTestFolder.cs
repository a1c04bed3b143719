/*
 * Defines folder behavior for unit test folders by trimming the base folder's action list and
 * turning off user-facing folder features. The folder cannot be chosen by the user, shown in the
 * tree or browse views, renamed, added to recent folders or made the default folder. Whether it
 * can be exported depends on a designer setting.
 */
using TorveNor.Design;
using TorveNor.ServiceLayer.Actions;
using TorveNor.ServiceLayer.Actions.Common;
using TorveNor.ServiceLayer.Services.Folder;
using System.Linq;

namespace TorveNor.ServiceLayer.Services.UnitTesting
{
    public class UnitTestFolder : DefaultFolderBehavior, ISystemFolderBehavior
    {
        public override BaseActionType[] GetFolderActions(Folder.Folder folder, BaseActionType[] proposedActions, EntityActionType[] types)
        {
            BaseActionType[] actions = base.GetFolderActions(folder, proposedActions, types);

            // Keeps an action only if its Category equals "Manage" exactly (case-sensitive) or it
            // is a NavigateToFolderAction, in the base order; the result can be empty.
            BaseActionType[] toReturn = actions.Where(a => a.Category == "Manage" || a is NavigateToFolderAction).ToArray();

            return toReturn;
        }

        public override bool CanBeSetByUser()
        {
            return false;
        }

        public override bool? ShowInTreeView() 
        { 
            return false; 
        }

        public override bool? ShowBrowseView() 
        { 
            return false; 
        }

        public override bool CanChangeNameAndDescription() 
        { 
            return false; 
        }

        public override string GetFolderShortTypeName(Folder.Folder f)
        {
            return "Unit Tests";
        }

        public override bool CanBeRecent
        {
            get
            {
                return false;
            }
        }

        public override bool CanBeDefaultFolder
        {
            get
            {
                return false;
            }
        }

        public override bool IsExportable(Folder.Folder f)
        {
            // The setting is read on every call and the folder argument is ignored, so changing
            // ExportUnitTests affects every unit test folder at once.
            return ModuleSettingsAccessor<DesignerSettings>.GetSettings().ExportUnitTests;
        }
    }
}
