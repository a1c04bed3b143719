/*
 * Model for one tabbed folder view: the folder's view data, folder id and page name. It also has
 * an instance id of 32 hex characters, taken from a new Guid with its dashes removed. The second
 * constructor chains to the first, so each instance gets its own id.
 */
using TorveNor.ServiceLayer.Services.Folder;
using System;

namespace ZalvoVia.Mvc.Host.Models
{
    public class TabbedFolderModel
    {
        
        public TabbedFolderModel()
        {
            InstanceId = Guid.NewGuid().ToString().Replace("-","");
        }

        public TabbedFolderModel(FolderViewData folderViewData, string folderId, string pageName):this()
        {
            ViewData = folderViewData;
            FolderId = folderId;
            PageName = pageName;
        }

        public FolderViewData ViewData { get; set; }

        public string InstanceId { get; set; }

        public string FolderId { get; set; }

        public string PageName { get; set; }
    }
}
