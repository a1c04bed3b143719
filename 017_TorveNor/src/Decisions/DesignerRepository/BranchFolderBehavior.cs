/*
 * Sets how branch folders behave: they cannot be a root folder, cannot have their name or
 * description changed, are shown in the tree view, and default to a memory cache configuration.
 * Their view pages are the base pages followed by four portal pages, and the default page name is
 * the title of the first added page.
 */
using TorveNor.ServiceLayer.Services.Folder;
using System.Collections.Generic;

namespace Decisions.DesignerRepository
{
    class BranchFolderBehavior : DefaultFolderBehavior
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
            List<ViewPageData> pages = new List<ViewPageData>();

            // Base pages go first, so the four added pages come after them, with order numbers 1
            // to 4, each offered for the same three display types.
            pages.AddRange(base.GetViewPages(folder));

            pages.Add(new SilverlightPortalPage("Branch Summary", 1, null, "cc92559f-67bb-416a-be37-572a2075f695", new DisplayType[] { DisplayType.Silverlight, DisplayType.Html, DisplayType.HtmlWithSilverlight }));
            pages.Add(new SilverlightPortalPage("Resources", 2, null, "98014c6b-4d5c-417d-9592-4df02ca6b5ba", new DisplayType[] { DisplayType.Silverlight, DisplayType.Html, DisplayType.HtmlWithSilverlight }));
            pages.Add(new SilverlightPortalPage("Commit History", 3, null, "ce17ccf0-abb7-4252-9edf-17f7f5235d5d", new DisplayType[] { DisplayType.Silverlight, DisplayType.Html, DisplayType.HtmlWithSilverlight }));
            pages.Add(new SilverlightPortalPage("Checkout History", 4, null, "5c3bdc26-924a-481a-a2b6-4fc35049911a", new DisplayType[] { DisplayType.Silverlight, DisplayType.Html, DisplayType.HtmlWithSilverlight }));

            return pages.ToArray();
        }

        public override string GetDefaultPageName(Folder folder)
        {
            // This matches the "Branch Summary" title added in GetViewPages, so renaming one
            // without the other leaves the two names out of step.
            return "Branch Summary";
        }
    }
}
