/*
 * Builds a folder tree for the knowledge base from the top-level subfolders of a fixed system
 * path. When a deeper folder is requested, it also loads the chain of subfolder lists leading down
 * to it, so the view can show that folder expanded.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web;
using System.Linq;
using ZalvoVia.Mvc.Host.Controllers;
using ZalvoVia.Mvc.Host.Models;
using TorveNor;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Services.ConfigurationStorage;
using ZalvoVia.Mvc.Host.Helpers;
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.ServiceLayer.Utilities;

namespace ZalvoVia.Mvc.Host.Areas.HtmlPage.Models
{
    public class ModelForKnowledgeBasePart
    {

        /// <summary>
        /// Kept on the instance, so each call on the same object appends another copy of the
        /// top-level folders.
        /// </summary>
        private List<FolderForTreeViewModel> treeModel = new List<FolderForTreeViewModel>();
        public List<FolderForTreeViewModel> GetTreeModel(string folderId)
        {
	        string knowledgeBaseFolderPath = "SYSTEM/KNOWLEDGE BASE";

	        var context = UserContextHolder.GetCurrent();
	        var service = ServiceHolder.FolderService;
	        var folders = service.GetSubFolders(context, knowledgeBaseFolderPath);

	        foreach (var folder in folders)
	        {
		        treeModel.Add(new FolderForTreeViewModel()
		        {
			        FolderForTree = new FolderForTree
			        {
				        FolderID = folder.FolderID,
				        FolderName = folder.EntityName,
				        HasSubFolders = folder.HasSubFolders,
			        }
		        });
	        }

	        // The root path itself, or a direct child of it, needs no expansion.
	        if (folderId != knowledgeBaseFolderPath)
	        {
		        bool isInRootFolder = folders.Any(f => f.FolderID == folderId);
		        if (!isInRootFolder)
		        {
			        // Ancestors up to, but not including, the knowledge base root are pushed on a
			        // stack, so the one returned last pops first.
			        var parentFolders = service.GetParentFolders(context, folderId);
			        parentFolders = parentFolders
				        .TakeWhile(a => a.FolderId != "SYSTEM/KNOWLEDGE BASE")
				        .ToArray();
			        var parentFolderIds = new Stack<string>(parentFolders.Select(s => s.FolderId));
			        if (parentFolderIds.Any())
			        {
				        string rootfolderId = parentFolderIds.Pop();

				        var current = treeModel.FirstOrDefault(f => f.FolderForTree.FolderID == rootfolderId);
				        // Example: ancestors returned as [B, A, root] become a stack that pops A,
				        // then B. A is found among the top-level folders and gets its subfolders,
				        // then B is sought among those and gets its own. The walk stops when the
				        // stack empties or the next id is missing from the loaded level.
				        while (current != null)
				        {
					        var factSubFolders = service.GetSubFolders(context, rootfolderId);
					        var factSubFoldersModelForTree = new List<FolderForTreeViewModel>();
					        foreach (var factSubFolder in factSubFolders)
					        {
						        factSubFoldersModelForTree.Add(new FolderForTreeViewModel()
						        {
							        FolderForTree = new FolderForTree
							        {
								        FolderID = factSubFolder.FolderID,
								        FolderName = factSubFolder.EntityName,
								        HasSubFolders = factSubFolder.HasSubFolders
							        }
						        });
					        }
					        current.SubFolders = factSubFoldersModelForTree;
					        if (parentFolderIds.Count <= 0)
					        {
						        break;
					        }
					        rootfolderId = parentFolderIds.Pop();
					        current = current.SubFolders.FirstOrDefault(f => f.FolderForTree.FolderID == rootfolderId);
				        }
			        }
		        }
	        }

	        return treeModel;
        }
    }
}
