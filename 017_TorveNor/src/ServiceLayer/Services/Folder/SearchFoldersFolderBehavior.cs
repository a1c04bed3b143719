/*
 * Folder behavior for a hidden "[Search Folders]" child folder that offers no actions and shows a
 * single portal page.
 */
using TorveNor.Data.ORMapper;
using TorveNor.ServiceLayer.Actions;
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.ServiceLayer.Utilities;

namespace TorveNor.ServiceLayer.Services.Folder
{
    public class SearchFoldersFolderBehavior : DefaultFolderBehavior, IAllowFolderSave
    {
        public override BaseActionType[] GetFolderActions(Folder folder, BaseActionType[] proposedActions, EntityActionType[] types)
        {
            // The proposed actions are discarded, so this folder never shows any actions.
            return new BaseActionType[0];
        }
        public override ViewPageData[] GetViewPages(Folder folder)
        {
            return new ViewPageData[] { new SilverlightPortalPage("Folder Search", 0, "1f2f0bef-82cb-4fd6-bb10-4aa94907c1e8", "1f2f0bef-82cb-4fd6-bb10-4aa94907c1e8") };
        }

        static ORM<Folder> orm = new ORM<Folder>();
        /// <summary>
        /// Finds the search folder for a parent folder, or creates it on first use. Its id is the
        /// parent id plus ".SearchFolder"; for example, "abc" gives "abc.SearchFolder". If the
        /// fetch finds nothing, a hidden folder with that id and this behavior is created under the
        /// parent and stored, so later calls fetch it.
        /// </summary>
        public static Folder GetSearchFolder(string folderId)
        {
            string queryId = folderId + ".SearchFolder";

            Folder searchFolder = SearchFoldersFolderBehavior.orm.Fetch(queryId, false, false);


            if (searchFolder == null)
            {
                searchFolder = new Folder("[Search Folders]", folderId, new SearchFoldersFolderBehavior());
                searchFolder.FolderID = folderId + ".SearchFolder";
                searchFolder.Hidden = true;
                searchFolder.Store();
            }
            return searchFolder;
        }
    }
}
