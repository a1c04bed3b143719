/*
 * A folder tree node view model that wraps a FolderForTree with its path, labels, index, session
 * id and count flag. It nests child nodes through SubFolders to form a recursive tree.
 */
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.ServiceLayer.Utilities;
using System.Collections.Generic;

namespace ZalvoVia.Mvc.Host.Models
{
    public class FolderForTreeViewModel
    {
        public FolderForTree FolderForTree { get; set; }
        public string Path { get; set; }
        public WellKnownFolder WellKnownFolder { get; set; }
        public IEnumerable<FolderForTreeViewModel> SubFolders { get; set; }
        public int Index { get; set; }
        public string Label { get; set; }
        public string CustomLabel { get; set; }
        public string SessionID { get; set; }
        public bool ShowFolderCount { get; set; }
    }
}
