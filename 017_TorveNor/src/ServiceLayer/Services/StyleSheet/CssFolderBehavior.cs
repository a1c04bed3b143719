/*
 * Defines how the system CSS folder behaves. GetFolderActions starts an empty list instead of
 * extending the proposed actions. Only Import/Export and navigation actions pass through, and
 * portal administrators or account administrators also get add-document and regenerate actions.
 * The folder accepts only documents and subfolders, keeps its name, description and default page
 * fixed, cannot be a favorite, and adds a CSS viewer page. Initialize grants "ALL USERS GROUP" use
 * permission on the CSS folder.
 */
using TorveNor.ServiceLayer.Actions;
using TorveNor.ServiceLayer.Actions.Common;
using TorveNor.ServiceLayer.Services.Accounts;
using TorveNor.ServiceLayer.Services.Administration;
using TorveNor.ServiceLayer.Services.Document;
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.ServiceLayer.Utilities;
using System.Collections.Generic;
using System.Linq;


namespace TorveNor.ServiceLayer.Services.StyleSheet
{
    public class CssFolderBehavior : SystemFolderBehavior, IInitializable
    {
        public override BaseActionType[] GetFolderActions(TorveNor.ServiceLayer.Services.Folder.Folder folder, BaseActionType[] proposedActions, EntityActionType[] types)
        {
            // Starts empty, so any proposed action outside the two filtered groups is dropped.
            List<BaseActionType> list = new List<BaseActionType>();

            list.AddRange((from a in proposedActions
                           where a.Category == "Import/Export"
                           select a));
            list.AddRange((from a in proposedActions
                           where a is NavigateToFolderAction
                           select a));
            // Either holding PortalAdministratorModuleRight (a non-null result) or being an
            // administrator unlocks the management actions.
            Account account = UserContextHolder.GetCurrent().GetAccount();
            PortalAdministratorModuleRight userRights = account.GetUserRights<PortalAdministratorModuleRight>();
            if (userRights != null || account.IsAdministrator())
            {
                // Collects a title, description and file, then hands them to AddCssDocument with
                // the folder's entity id. Empty files are refused, and the action is marked as
                // adding Document entities.
                list.Add(new GetTitleDescriptionAndFileAction("Document", "Add a new document", "Add", 
                                                new InvokeServiceParamMethod<TitleDescriptionAndFile>(delegate(AbstractUserContext context, string entityId, TitleDescriptionAndFile data)
                                                {
                                                    CssService.Instance.AddCssDocument(context, entityId, data);
                                                }),
                                                "Add Document", null, null, TextType.HTML) 
                                                { ActionAddsType = typeof(TorveNor.ServiceLayer.Services.Document.Document),
                                                  EnsureFileNotEmpty = true,
                    OkActionName = "ADD DOCUMENT",
                    CancelActionName = null,
                                                  DisplayType = ActionDisplayType.Primary });
                // Calls GenrateCssForDocumentsIfNotExist only after the user answers yes; it is
                // listed under the "Manage" category.
                list.Add(new YesNoAction("Regenrate Css Files"
                                                , "Manage",
                                                "Regenrate Css Files",
                                                "Are you sure you want to Regenrate Css Files?",
                                                new SimpleDelegate(CssService.Instance.GenrateCssForDocumentsIfNotExist)));
            }
            return list.ToArray();
        }
        public override bool CanChangeNameAndDescription()
        {
            return false;
        }

        public override bool CanAddEntity(AbstractFolderEntity folderEntity)
        {
            // Accepts only Documents and Folders; any other entity type is refused.
            return folderEntity is TorveNor.ServiceLayer.Services.Document.Document || folderEntity is TorveNor.ServiceLayer.Services.Folder.Folder;
        }
        public override bool CanUserChangeDefaultPage()
        {
            return false;
        }
        public override ViewPageData[] GetViewPages(TorveNor.ServiceLayer.Services.Folder.Folder folder)
        {
            List<ViewPageData> res = new List<ViewPageData>();
            res.AddRange(base.GetViewPages(folder));
            // The CSS viewer is appended after the base pages with index 0 and the given
            // identifier. It is offered for both HTML and Silverlight display.
            res.Add(new SilverlightPortalPage("CSS Viewer", 0, null, "bdfd0330-bd79-43b5-81ee-4025135b09a3",
                        new DisplayType[] { DisplayType.Html, DisplayType.Silverlight }));
            return res.ToArray();
        }


        public void Initialize()
        {

            // Runs when the behavior is initialized, and ties the group permission to the folder
            // id from Constants.
            SystemFolders.SetCanUsePermission("ALL USERS GROUP", Constants.CSS_FOLDER_ID);
        }

        public override bool CanBeFavorites
        {
            get { return false; }
        }
    }
}
