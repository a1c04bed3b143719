/*
 * Configures a merge editor variant with a new random component id, a fixed 250 by 28 size and no
 * tabbing, takes its icon categories from the shared images subfolders, and turns on merged text
 * output.
 */
using TorveNor;
using TorveNor.Data.ORMapper;
using TorveNor.Design.Flow.Mapping;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.ServiceLayer.Utilities;
using System;
using System.Linq;

namespace Welnotec.Components
{
    class CompactMergeEditor : MergeEditor
    {

        void Initialize()
        {
            this.ComponentId = Guid.NewGuid().ToString();
            this.ComponentName = "Compact Merge Editor";
            this.RequestedWidth = 250;
            this.RequestedHeight = 28;
            this.RespectTabbing = false;

            //ability to select between available categories (if any) to appear in intellicomplete
            var categoryFolders = FolderService.Instance.GetSubFoldersForTree(UserContextHolder.GetCurrent(), "SHARED IMAGES FOLDER" );
            // With no subfolders, IconCategories and selectedCategories keep whatever the base
            // class holds; otherwise every folder name starts out selected.
            if (categoryFolders.Length > 0)
            {
                IconCategories = categoryFolders.Select(x => x.FolderName).ToArray();
                selectedCategories = IconCategories;
            }

            OutputMergedText = true;
        }


    }
}
