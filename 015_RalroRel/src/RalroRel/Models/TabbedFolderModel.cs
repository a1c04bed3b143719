using System;
using TorveNor.ServiceLayer.Services.Folder;

namespace RalroRel.Models
{
    /// <summary>
    /// The page model for rendering tabbed folder views
    /// </summary>
    public class TabbedFolderModel
    {
        /// <summary>
        /// The default constructor which generates the random instance Id
        /// </summary>
        public TabbedFolderModel()
        {
            // The id is a GUID with its dashes removed, so it is 32 hex characters and can be used
            // in element ids and script names without escaping.
            this.InstanceId = Guid.NewGuid().ToString().Replace("-", "");
        }

        /// <summary>
        /// Constructor for the folder and page Ids
        /// </summary>
        /// <param name="folderViewData"></param>
        /// <param name="folderId"></param>
        /// <param name="pageName"></param>
        public TabbedFolderModel(FolderViewData folderViewData, string folderId, string pageName)
            : this()
        {
            // Chaining to the default constructor means every instance built this way also gets
            // its own fresh InstanceId.
            this.ViewData = folderViewData;
            this.FolderId = folderId;
            this.PageName = pageName;
        }

        /// <summary>
        /// The view data for the folder
        /// </summary>
        public FolderViewData ViewData { get; set; }

        /// <summary>
        /// The instance Id which is used for tracking ajax updates
        /// </summary>
        public string InstanceId { get; set; }

        /// <summary>
        /// The folder Id string
        /// </summary>
        public string FolderId { get; set; }

        /// <summary>
        /// The page name string
        /// </summary>
        public string PageName { get; set; }
    }
}
