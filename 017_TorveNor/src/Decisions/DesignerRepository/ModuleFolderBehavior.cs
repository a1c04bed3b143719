/*
 * Configures module folders: they cannot be root folders, their name and description cannot be
 * changed, they appear in the tree view, and their default cache configuration is
 * "Default.MemoryCache". GetViewPages appends a "Summary For Trunk" portal page after the base
 * pages. GetDefaultPageName returns that same title so the default page is the added one, which
 * means changing one string requires changing the other.
 */
using System.Collections.Generic;
using System.Linq;
using TorveNor;
using TorveNor.ServiceLayer.Actions;
using TorveNor.ServiceLayer.Actions.Common;
using TorveNor.ServiceLayer.Services.ContextData;
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.ServiceLayer.Services.FileReference;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Utilities;

namespace Decisions.DesignerRepository
{
    internal class ModuleFolderBehavior : DefaultFolderBehavior
    {
        public override bool? CanBeRootFolder()
        {
            return false;
        }

        public override bool CanChangeNameAndDescription()
        {
            return false;
        }

        public override bool? ShowInTreeView()
        {
            return true;
        }

        protected override string GetDefaultCacheConfigurationName()
        {
            return "Default.MemoryCache";
        }
        public override ViewPageData[] GetViewPages(Folder folder)
        {
            List<ViewPageData> result = new List<ViewPageData>();
            // Base pages are kept first, so the summary page always follows them.
            result.AddRange(base.GetViewPages(folder));
            result.Add(new SilverlightPortalPage("Summary For Trunk", 1, null,
                                                    "76ce9685-f25f-4134-ad16-dab028dfadc3", DisplayType.Silverlight, DisplayType.Html, DisplayType.HtmlWithSilverlight
                                                     ));
            return result.ToArray();
        }

        public override string GetDefaultPageName(Folder folder)
        {
            return "Summary For Trunk";
        }
    }
}
