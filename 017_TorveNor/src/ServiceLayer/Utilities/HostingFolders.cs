/*
 * Two system folder behaviors for hosting administration: one has a dashboard page, the other has
 * alerts and cleanup audit pages. Both inherit permissions, cannot be unset and can be recent.
 * They are visible only on a multi-tenant server whose instance type is Control. Their view pages
 * extend the base pages, and the extra pages are added only when InstanceService reports the
 * current instance as the control one. Each default page name matches the first page it adds.
 */
using System;
using System.Linq;
using TorveNor.Data.ORMapper;
using TorveNor.Design;
using TorveNor.Design.ConfigurationStorage;
using TorveNor.Design.Properties;
using TorveNor.Design.Properties.Attributes;
using TorveNor.ServiceLayer.Services.Accounts;
using TorveNor.ServiceLayer.Services.Administration;
using TorveNor.ServiceLayer.Services.Document;
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.ServiceLayer.Services.Portal;
using TorveNor.ServiceLayer.Services.Organization;
using TorveNor.ServiceLayer.Services.ServerManagement;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Utilities;
using System.Collections.Generic;
using System.Security.Cryptography;
using TorveNor.ServiceLayer.Services.ConfigurationStorage;
using AngleSharp.Dom.Events;

namespace TorveNor.ServiceLayer.Utilities
{
    public class HostingFolder : SystemFolderBehavior
    {
        /// <summary>
        /// Id of the dashboard page, passed to SilverlightPortalPage.
        /// </summary>
        private const string HOSTING_DASHBOARD_ID = "e6612e40-5e08-4e28-876e-9ee4b2e92164";

        public override FolderPermissionBehavior PermissionBehavior
        {
            get { return FolderPermissionBehavior.InheritPermissions; }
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

        public override ViewPageData[] GetViewPages(Folder folder)
        {
            List<ViewPageData> viewPages = new List<ViewPageData>();
            viewPages.AddRange(base.GetViewPages(folder));
            // On an instance that is not the control one, only the base pages are returned, while
            // GetDefaultPageName still names "Hosting Dashboard".
            if (InstanceService.CurrentInstanceIsControl())
            {
                viewPages.Add(new SilverlightPortalPage("Hosting Dashboard", 0, null, HOSTING_DASHBOARD_ID, new DisplayType[] { DisplayType.Silverlight, DisplayType.Html, DisplayType.HtmlWithSilverlight }));
            }
            return viewPages.ToArray();
        }

        public override String GetDefaultPageName(Folder folder)
        {
            return "Hosting Dashboard";
        }

        /// <summary>
        /// Visibility does not depend on the folder passed in; it rests only on server and instance
        /// settings.
        /// </summary>
        public override bool IsVisible(Folder f)
        {
            return IsHostingVisible();
        }

        /// <summary>
        /// Both conditions must hold: a single-tenant server or an instance type other than Control
        /// hides the folder. This reads Settings, while GetViewPages asks InstanceService.
        /// </summary>
        internal static bool IsHostingVisible()
        {
            return Settings.GetSettings().IsMultiTenantServer && Settings.InstanceSettings.TypeOfInstance == InstanceType.Control;

        }
    }

    /// <summary>
    /// Follows the same pattern as HostingFolder with two pages instead of one. Its
    /// IsHostingVisible repeats the same condition.
    /// </summary>
    public class HostingAlertsFolder : SystemFolderBehavior
    {
        private const string ALERTS_PAGE_ID = "cf68f4f9-f89c-464d-8c77-be800eed1ab7";
        private const string CLEANUP_AUDIT_PAGE_ID = "1e19cdf1-716a-11e7-80da-00332211a300";
        public override FolderPermissionBehavior PermissionBehavior
        {
            get { return FolderPermissionBehavior.InheritPermissions; }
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

        public override ViewPageData[] GetViewPages(Folder folder)
        {
            List<ViewPageData> viewPages = new List<ViewPageData>();
            viewPages.AddRange(base.GetViewPages(folder));
            // Alerts is added before Cleanup Audit, so both follow the base pages in that order.
            if (InstanceService.CurrentInstanceIsControl())
            {
                viewPages.Add(new SilverlightPortalPage("Alerts", 0, null, ALERTS_PAGE_ID, new DisplayType[] { DisplayType.Silverlight, DisplayType.Html, DisplayType.HtmlWithSilverlight }));
                viewPages.Add(new SilverlightPortalPage("Cleanup Audit", 0, null, CLEANUP_AUDIT_PAGE_ID, new DisplayType[] { DisplayType.Silverlight, DisplayType.Html, DisplayType.HtmlWithSilverlight }));
            }
            return viewPages.ToArray();
        }

        public override String GetDefaultPageName(Folder folder)
        {
            return "Alerts";
        }

        public override bool IsVisible(Folder f)
        {
            return IsHostingVisible();
        }

        internal static bool IsHostingVisible()
        {
            return Settings.GetSettings().IsMultiTenantServer && Settings.InstanceSettings.TypeOfInstance == InstanceType.Control;

        }
    }
}
