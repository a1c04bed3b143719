/*
 * Configures the inbox folder in the portal. The folder can be a root, can't be unset, shows in
 * both tree and browse views, inherits permissions exclusively and lets its name and description
 * change. GetFolderReports builds an ordered report list from the report registrations in one
 * fixed folder, hides some of them based on the current user's impersonation rights and
 * administrator status, and appends "My Data" last. GetViewPages offers up to three pages. Each
 * page is added only when its configuration entry is found, and the startup page also needs the
 * current user to have startup assignments. Element registrations are cached in the memory cache
 * configuration.
 */
using TorveNor.ServiceLayer.Actions;
using TorveNor.ServiceLayer.Services.Accounts;
using TorveNor.ServiceLayer.Services.Assignments;
using TorveNor.ServiceLayer.Services.ConfigurationStorage;
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.ServiceLayer.Services.Image;
using TorveNor.Utilities;
using System;
using System.Collections.Generic;
using System.Linq;

namespace TorveNor.ServiceLayer.Utilities
{
    public class InboxFolderBehavior : DefaultFolderBehavior
    {
        /// <summary>
        /// Used to look up the task list page in GetViewPages; HOME_PAGE_NAME is also returned as
        /// the default page name.
        /// </summary>
        private string HOME_PAGE_ID = "82d282aa-0dfa-4c28-bb22-b3db3674f6e5";
        private string HOME_PAGE_NAME = "My Task List";
        public const string MY_REQUESTS_PAGE_ID = "6aeb7ce-976a-3486-296f-e070c2354119c";
        public static string STARTUPASSIGNPAGEID = "9c8b7d7c-6308-4ab2-a044-48de025eaa60";
        public static string STARTUPASSIGNPAGENAME = "Startup Assignments";
        public const string MY_REQUESTS_PAGE_NAME = "My Submitted Requests";
        private const string ASSIGNMENT_DASHBOARD_PAGE = "817fbc76-4272-11e8-8e25-204747fbb657";
        private const string DELEGATED_TASKS_REPORT_ID = "f330438c-6fa7-4218-8674-3eff2ecdfcbb";
        private const string ALL_CURRENT_ASSIGNMENTS_DASHBOARD_REPORT = "f4b7dc76-9a28-11ea-9200-802bf91c4178";

        public override PortalActionsBarVisibility DefaultActionsVisibility { get { return PortalActionsBarVisibility.Collapse; } }
        public override String GetFolderShortTypeName(Folder f)
        {
            return "Inbox";
        }
        public override bool? CanBeRootFolder()
        {
            return true;
        }
        public override bool CanBeUnset()
        {
            return false;
        }
        public override bool? ShowInTreeView()
        {
            return true;
        }
        public override bool? ShowBrowseView()
        {
            return true;
        }
        public override FolderPermissionBehavior PermissionBehavior
        {
            get
            {
                return FolderPermissionBehavior.InheritPermissionsExclusive;
            }
        }
        public override bool CanChangeNameAndDescription()
        {
            return true;
        }

        public override BaseActionType[] GetFolderActions(Folder folder, BaseActionType[] proposedActions, EntityActionType[] types)
        {
            List<BaseActionType> actions = new List<BaseActionType>();
            // Of the proposed actions, only "Set Name and Description" is kept, and only when it
            // was proposed; every other proposed action is dropped.
            BaseActionType action = proposedActions.FirstOrDefault(action => action.Category == "Manage" && action.Name == "Set Name and Description");
            if (action != null)
                actions.Add(action);
            // The edit action is built here rather than taken from the proposed actions, and only
            // users allowed by LookAndFeelHelper get it.
            if (LookAndFeelHelper.IsUserAllowedToEdit()) {
                actions.Add(LookAndFeelHelper.GetEditAction(folder));
            }
            return actions.ToArray();
        }

        public override DefaultFolderReport[] GetFolderReports(Folder f)
        {
            // The reports come from registrations in a fixed folder ID, not from the folder passed
            // in, and only those tagged as a report element are kept.
            var reports = Folder.GetEntitiesInFolder<ElementRegistration>("fddd4b97-7399-45b4-94c1-fb071766f5f8")
                .Where(er => er.ElementAttribute.Contains(ElementType.Report));
            List<DefaultFolderReport> ret = new List<DefaultFolderReport>();


            // Starting at 2 leaves order 1 free for the report moved to the front below. For
            // example, with reports A, S (the special ID) and C: A gets 2, S gets 3 and is then
            // set to 1, C gets 4, and the counter ends at 5.
            int counter = 2;
            foreach (var report in reports)
            {
                // Do not show Delegated Tasks report on the Inbox if the user is not allowed to impersonate anyone.
                if (report.ComponentRegistrationId == DELEGATED_TASKS_REPORT_ID && AccountService.Instance.GetAccountIdsICanImpersonate(UserContextHolder.GetCurrent()).Length == 0)
                    continue;

                // This dashboard report is shown only to administrators.
                if (report.ComponentRegistrationId == ALL_CURRENT_ASSIGNMENTS_DASHBOARD_REPORT && !UserContextHolder.GetCurrent().GetAccount().IsAdministrator())
                    continue;


                var newReport = new DefaultFolderReport { Order = counter, ReportId = report.ComponentRegistrationId, ReportName = report.EntityName };

                // The counter still advances for this report, so its old slot stays empty in the
                // ordering.
                if (newReport.ReportId == "a4642fa7-2fca-49fb-9290-d25adc070e29")
                    newReport.Order = 1;


                ret.Add(newReport);
                counter++;
            }

            // The first report whose name contains "Documents" (case-sensitive) moves after all
            // the others. In the example above it would get order 5.
            if (ret.Any(er => er.ReportName.Contains("Documents")))
                ret.FirstOrDefault(er => er.ReportName.Contains("Documents")).Order = counter;

            // This increment runs whether or not a Documents report was found, so "My Data" is
            // always last. In the example it gets 6.
            counter++;

            ret.Add(new DefaultFolderReport { Order = counter, ReportId = "a11aca3e-f82c-47be-b5d5-f94589079dcb", ReportName = "My Data" });

            return ret.ToArray();
        }
        

        public override ViewPageData[] GetViewPages(Folder folder)
        {
            List<ViewPageData> ret = new List<ViewPageData>();

            // The page lookups run under a system user context, so whether a page is listed
            // doesn't depend on the current user's access to its configuration entry.
            ElementRegistration homePage = ConfigurationStorageService.GetInternal(new SystemUserContext(), HOME_PAGE_ID);
            if (homePage != null)
                ret.Add(new SilverlightPortalPage { Order = 1, ConfigurationStorageID = homePage.ComponentRegistrationId, ViewPageName = HOME_PAGE_NAME, DisplayType = new DisplayType[] { DisplayType.Silverlight, DisplayType.Html, DisplayType.HtmlWithSilverlight, DisplayType.HtmlMobile, DisplayType.HtmlTablet } });

            ElementRegistration myRequestsPage = ConfigurationStorageService.GetInternal(new SystemUserContext(), MY_REQUESTS_PAGE_ID);
            if (myRequestsPage != null)
                ret.Add(new SilverlightPortalPage { Order = 2, ConfigurationStorageID = myRequestsPage.ComponentRegistrationId, ViewPageName = MY_REQUESTS_PAGE_NAME, DisplayType = new DisplayType[] { DisplayType.Silverlight, DisplayType.Html, DisplayType.HtmlWithSilverlight, DisplayType.HtmlMobile, DisplayType.HtmlTablet } });

            // The startup assignments page needs both its configuration entry and a non-empty list
            // of the current user's startup assignments. It is offered on fewer display types,
            // with no mobile or tablet.
            if (ConfigurationStorageService.GetInternal(new SystemUserContext(), STARTUPASSIGNPAGEID) != null && !ArrayUtilities.IsEmpty(AssignmentService.Instance.GetMyStartupAssignments(UserContextHolder.GetCurrent())))
                ret.Add(new SilverlightPortalPage { Order = 3, ConfigurationStorageID = STARTUPASSIGNPAGEID, ViewPageName = STARTUPASSIGNPAGENAME, DisplayType = new DisplayType[] { DisplayType.Silverlight, DisplayType.Html, DisplayType.HtmlWithSilverlight } });

            return ret.ToArray();
        }

        public override string GetDefaultPageName(Folder folder)
        {
            return HOME_PAGE_NAME;
        }
        public override ImageInfo GetIcon()
        {
            return PlatformEntityImageProvision.GetEntityIcon("inbox");
        }

        /// <summary>
        /// Element registrations use the memory cache; every other type keeps the base class's
        /// configuration.
        /// </summary>
        protected override string GetCacheConfigurationNameForType (Type t)
        {
            if (t == typeof(ElementRegistration))
                return "Default.MemoryCache";
            return base.GetCacheConfigurationNameForType(t);
        }
    }
}
