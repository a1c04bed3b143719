/*
 * Behavior for the help documentation system folder: it inherits permissions, cannot be unset, can
 * be recent and shows one "Documentation" page, which is also its default page.
 */
using TorveNor.Data.ORMapper;
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.ServiceLayer.Services.Portal;
using TorveNor.ServiceLayer.Utilities;

namespace TorveNor.ServiceLayer.Utilities
{
    public class HelpDocumenationFolderBehavior : SystemFolderBehavior
    {
        public override FolderPermissionBehavior PermissionBehavior
        {
            get
            {
                return FolderPermissionBehavior.InheritPermissions;
            }
        }

        public override bool CanBeUnset()
        {
            return false;
        }
        public override bool CanBeRecent
        {
            get
            {
                return true;
            }
        }

        public override string GetDefaultPageName(Folder folder)
        {
            return "Documentation";
        }

        public override ViewPageData[] GetViewPages(Folder folder)
        {
            // The page id comes from the HelpDocumenationPage portal setting, so the folder shows
            // whatever page that setting names. The page is offered for Silverlight, HTML and
            // mixed display.
            string pageId = ModuleSettingsAccessor<PortalSettings>.Instance.HelpDocumenationPage;
            return new ViewPageData[] { new SilverlightPortalPage("Documentation", 0, null, pageId, new DisplayType[] { DisplayType.Silverlight, DisplayType.Html, DisplayType.HtmlWithSilverlight }) };
        }
    }
}
