using TorveNor.ServiceLayer.Services.Folder;
using ZalvoVia.Mvc.Host.Models;
using System.Collections.Generic;

namespace RalroRel.Models.Home
{
    public class FolderForTreeViewModel
    {
        public FolderForTree FolderForTree { get; set; }
        public string Path { get; set; }
        public WellKnownFolder WellKnownFolder { get; set; }
        /// <summary>
        /// Sub-folders are built as the same model type, so a whole tree can be nested through this
        /// property.
        /// </summary>
        public IEnumerable<FolderForTreeViewModel> SubFolders { get; set; }
        /// <summary>
        /// Used by AJAX client to keep track of the chain of trees that are being populated
        /// DO NOT RENAME
        /// </summary>
        public int Index { get; set; }
        /// <summary>
        /// Label and CustomLabel are kept as separate values, and the view decides which of the two
        /// to show.
        /// </summary>
        public string Label { get; set; }
        public string CustomLabel { get; set; }
        /// <summary>
        /// Flags the CurrentUserTreeNode so it doesn't get treated like an insecure system folder
        /// DO NOT RENAME
        /// </summary>
        public string SessionID { get; set; }

        public bool ShowFolderCount { get; set; }
    }
}
