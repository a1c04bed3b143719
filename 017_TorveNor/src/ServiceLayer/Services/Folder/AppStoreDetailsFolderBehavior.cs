/*
 * Defines a system folder behavior for the app store details folder. The folder is kept out of the
 * tree view but still reports itself visible to every caller. It offers a single view page that
 * loads a fixed stored page configuration in Silverlight, HTML or mixed display.
 */
using TorveNor.Design.Properties.Attributes;
using TorveNor.ServiceLayer.Actions.Common;
using Newtonsoft.Json;
using TorveNor.Data.ORMapper;
using TorveNor.ServiceLayer.Utilities;



namespace TorveNor.ServiceLayer.Services.Folder
{
    public class AppStoreDetailsFolderBehavior : SystemFolderBehavior
    {
        /// <summary>
        /// Configuration storage key of the page that GetViewPages returns. It is used as is.
        /// </summary>
        private const string APP_STORE_DETAILS_PAGE = "24a62307-abfe-11ea-9cda-00155dec8300";
        public override bool? ShowInTreeView()
        {
            return false;
        }
        public override ViewPageData[] GetViewPages(Folder folder)
        {
            return new ViewPageData[]
            {
                new SilverlightPortalPage()
                {
                    ConfigurationStorageID = APP_STORE_DETAILS_PAGE,
                    ViewPageName = "App Details",
                    DisplayType = new DisplayType[]{DisplayType.Silverlight, DisplayType.Html, DisplayType.HtmlWithSilverlight}
                }
            };
        }
        public override bool IsVisible(Folder f)
        {
            // Returns true for any folder passed in, so only ShowInTreeView keeps this folder from
            // appearing.
            return true;
        }
    }
}
