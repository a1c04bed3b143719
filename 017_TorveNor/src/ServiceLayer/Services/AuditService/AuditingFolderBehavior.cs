/*
 * Sets how the auditing system folder behaves: actions bar collapsed, permissions inherited,
 * nothing can be added to it, it cannot be unset, and it may appear among recent items. It offers
 * one view page, Auditing, which is also its default page.
 */
using TorveNor.ServiceLayer.Services.ContextData;
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.ServiceLayer.Utilities;
using System;
using System.Collections.Generic;
using System.Linq;

namespace TorveNor.ServiceLayer.Services.AuditService
{
    class AuditingFolderBehavior : SystemFolderBehavior
    {
        /// <summary>
        /// Configuration storage id of the Auditing view page; changing it points the page at
        /// different stored configuration.
        /// </summary>
        private const string AUDITING_PAGE_ID = "7437044b-f1c7-4482-9fc7-e07adc2ea46a";

        public override PortalActionsBarVisibility DefaultActionsVisibility
        {
            get { return PortalActionsBarVisibility.Collapse; }
        }

        public override FolderPermissionBehavior PermissionBehavior
        {
            get
            {
                return FolderPermissionBehavior.InheritPermissions;
            }
        }

        public override bool CanAddEntity(AbstractFolderEntity folderEntity)
        {
            return false;
        }

        public override bool CanBeUnset()
        {
            return false;
        }

        public override Boolean CanBeRecent
        {
            get { return true; }
        }

        public override ViewPageData[] GetViewPages(ServiceLayer.Services.Folder.Folder folder)
        {
            // The single page is offered for Silverlight, HTML, and HTML with Silverlight display
            // types.
            return new ViewPageData[]
            {
                new SilverlightPortalPage()
                {
                    ConfigurationStorageID = AUDITING_PAGE_ID,
                    ViewPageName = "Auditing",
                    DisplayType = new[] { DisplayType.Silverlight, DisplayType.Html, DisplayType.HtmlWithSilverlight }
                },
            };
        }

        public override DataPair[] GetAdditionalFolderViewData(TorveNor.ServiceLayer.Services.Folder.Folder f)
        {
            // Returns the base class's view data unchanged, as a new array.
            List<DataPair> returnVal = new List<DataPair>(base.GetAdditionalFolderViewData(f));

            return returnVal.ToArray();
        }

        public override string GetDefaultPageName(TorveNor.ServiceLayer.Services.Folder.Folder folder)
        {
            // Must match the ViewPageName given in GetViewPages.
            return "Auditing";
        }
    }
}
