/*
 * Configures the event viewer system folder: which actions it offers and which view pages it
 * lists. GetFolderActions keeps only navigation from the proposed actions and adds three integer
 * prompts that adjust logging thresholds through the private setters, each prompt prefilled with
 * the current setting. GetViewPages returns a fixed, ordered list of portal pages, after first
 * caching in a static field whether one registration exists.
 */
namespace TorveNor.Utilities.Profiler.Control
{
    using TorveNor.Data.ORMapper;
    using TorveNor.ServiceLayer;
    using TorveNor.ServiceLayer.Actions;
    using TorveNor.ServiceLayer.Actions.Common;
    using TorveNor.ServiceLayer.Services.ConfigurationStorage;
    using TorveNor.ServiceLayer.Services.Folder;
    using TorveNor.ServiceLayer.Utilities;
    using System.Collections.Generic;
    using System.Linq;

    public class EventViewerFolderBehavior : SystemFolderBehavior
    {
        /// <summary>
        /// Null until the first GetViewPages call; once set it stays for the life of the process
        /// and is shared by all instances.
        /// </summary>
        static bool? showWorkQueues;

        public override BaseActionType[] GetFolderActions(Folder folder, BaseActionType[] proposedActions, EntityActionType[] types)
        {
            List<BaseActionType> newActions = new List<BaseActionType>();

            // Only navigation actions survive from the proposed set, so any other action the base
            // behavior suggested is dropped for this folder.
            newActions.AddRange(proposedActions.Where(a => a is NavigateToFolderAction));
            // Each prompt reads its starting value from the current settings when the actions are
            // built, so reopening the folder shows the latest threshold; entering 5 here makes
            // LogSqlStatements store 5.
            newActions.Add(new GetIntAction("Capture Sql Calls", "", LogSqlStatements, "Log Sql Calls", "Longer than (Seconds)", Settings.GetSettings().LogSqlStatementsTakingMoreThanSeconds) { DisplayType = ActionDisplayType.Primary, OkActionName = "CAPTURE SQL CALLS", CancelActionName = null });
            newActions.Add(new GetIntAction("Capture API Timings", "", LogAPIStatements, "Log API Timings", "Longer than (Seconds)", Settings.GetSettings().LogAPICallsTakingMoreThanSeconds) { DisplayType = ActionDisplayType.Primary, OkActionName = "CAPTURE API CALLS", CancelActionName = null });
            // Unlike the SQL and API prompts, whose labels and setting names are in seconds, this
            // threshold is in milliseconds, so 500 means half a second.
            newActions.Add(new GetIntAction("Capture FlowStep Timings", "", LogFlowStepStatements, "Log Flow Step Timings", "Longer than (Milliseconds)", Settings.GetSettings().LogFlowStepsTakingMoreThanMilliseconds) { DisplayType = ActionDisplayType.Primary, OkActionName = "CAPTURE FLOW TIMINGS", CancelActionName = null });

            return newActions.ToArray();
        }

        /// <summary>
        /// Callbacks for the prompts above: each ignores the user context and entity id and writes
        /// the entered number straight onto the object returned by Settings.GetSettings(), with no
        /// range check, so zero or a negative value is stored as given.
        /// </summary>
        private void LogFlowStepStatements(AbstractUserContext usercontext, string entityid, int answer)
        {
            Settings.GetSettings().LogFlowStepsTakingMoreThanMilliseconds = answer;
        }

        /// <summary>
        /// Same pattern as the flow step setter, for the API timing threshold in seconds.
        /// </summary>
        private void LogAPIStatements(AbstractUserContext usercontext, string entityid, int answer)
        {
            Settings.GetSettings().LogAPICallsTakingMoreThanSeconds = answer;
        }

        /// <summary>
        /// Same pattern for the SQL threshold in seconds; the GetIntAction built for Capture Sql
        /// Calls passes this method.
        /// </summary>
        private void LogSqlStatements(AbstractUserContext usercontext, string entityid, int answer)
        {
            Settings.GetSettings().LogSqlStatementsTakingMoreThanSeconds = answer;
        }

        public override ViewPageData[] GetViewPages(Folder folder)
        {
            // HasValue guards the lookup so the ORM query runs only until a result has been
            // stored.
            if (!showWorkQueues.HasValue)
            {
                // The Exists result is stored even when false, so a missing registration is not
                // queried again on later calls.
                showWorkQueues = new ORM<ElementRegistration>().Exists("3eb6ec0f-8530-40fa-b5d9-5b20fb4535b6", false, false);
            }

            // Pages are added in display order; each one pairs a title with a fixed identifier
            // string and lists the same three display types.
            List<ViewPageData> result = new List<ViewPageData>();

            // The event viewer page is the only one created with 0 as its second argument; every
            // other page passes 1.
            result.Add(new SilverlightPortalPage("Event Viewer", 0, null, "d4cd236a-6487-4b47-8795-d3d75fe0e316", new DisplayType[] { DisplayType.Silverlight, DisplayType.Html, DisplayType.HtmlWithSilverlight }));
            result.Add(new SilverlightPortalPage("System Activity", 1, null, "ba58cce4-ec16-416d-ac67-9e94453cd1fa", new DisplayType[] { DisplayType.Silverlight, DisplayType.Html, DisplayType.HtmlWithSilverlight }));
            result.Add(new SilverlightPortalPage("Upgrade History", 1, null, "2c86bd9b-e853-43d9-91af-19af6e439e97", new DisplayType[] { DisplayType.Silverlight, DisplayType.Html, DisplayType.HtmlWithSilverlight }));
            result.Add(new SilverlightPortalPage("Boot History", 1, null, "4fb14c79-3abb-4a56-9b14-7e63308d07fd", new DisplayType[] { DisplayType.Silverlight, DisplayType.Html, DisplayType.HtmlWithSilverlight }));
            result.Add(new SilverlightPortalPage("Scheduled Job Log", 1, null, "d6682a59-17e7-401e-af0f-7cd41bec6f1d", new DisplayType[] { DisplayType.Silverlight, DisplayType.Html, DisplayType.HtmlWithSilverlight }));
            result.Add(new SilverlightPortalPage("Cache Size", 1, null, "9740ed3c-3ab0-4c2b-8b21-ba271ad7d714", new DisplayType[] { DisplayType.Silverlight, DisplayType.Html, DisplayType.HtmlWithSilverlight }));
            result.Add(new SilverlightPortalPage("Thread Jobs", 1, null, "14c9e171-7d84-4fbd-b078-299a4b8ccf49", new DisplayType[] { DisplayType.Silverlight, DisplayType.Html, DisplayType.HtmlWithSilverlight }));
            result.Add(new SilverlightPortalPage("Archived Entities", 1, null, "2cdcbdf0-c86a-4f60-a46e-39814031601c", new DisplayType[] { DisplayType.Silverlight, DisplayType.Html, DisplayType.HtmlWithSilverlight }));
            result.Add(new SilverlightPortalPage("Accounts Login History", 1, null, "e07c3dec-17e5-44a0-af28-4ceb372794b6", new DisplayType[] { DisplayType.Silverlight, DisplayType.Html, DisplayType.HtmlWithSilverlight }));
            result.Add(new SilverlightPortalPage("Code Buckets", 1, null, "38ad10da-1157-4af3-b7c2-9d28022b1012", new DisplayType[] { DisplayType.Silverlight, DisplayType.Html, DisplayType.HtmlWithSilverlight }));
            result.Add(new SilverlightPortalPage("Message Queues", 1, null, "97078c8e-dcd1-4e1f-9a06-81ec8d55cdc9", new DisplayType[] { DisplayType.Silverlight, DisplayType.Html, DisplayType.HtmlWithSilverlight }));
            result.Add(new SilverlightPortalPage("Client Events", 1, null, "b7fe1713-8498-4657-a227-ca5fc78a4aa4", new DisplayType[] { DisplayType.Silverlight, DisplayType.Html, DisplayType.HtmlWithSilverlight }));
            result.Add(new SilverlightPortalPage("Lock Service Details", 1, null, "bb234a5e-3a48-4d98-9fec-64ab508782f8", new DisplayType[] { DisplayType.Silverlight, DisplayType.Html, DisplayType.HtmlWithSilverlight }));
            result.Add(new SilverlightPortalPage("Report Activity", 1, null, "40b57f34-5fbc-4b96-85f0-5ab614aa7051", new DisplayType[] { DisplayType.Silverlight, DisplayType.Html, DisplayType.HtmlWithSilverlight }));
            result.Add(new SilverlightPortalPage("Report Execution Statistics", 1, null, "e0eca5ae-08e5-441b-9fac-5a1bde1e4f9b", new DisplayType[] { DisplayType.Silverlight, DisplayType.Html, DisplayType.HtmlWithSilverlight }));
            result.Add(new SilverlightPortalPage("Report Structure", 1, null, "9755758b-24d6-4edf-93a3-845489a6f676", new DisplayType[] { DisplayType.Silverlight, DisplayType.Html, DisplayType.HtmlWithSilverlight }));
            result.Add(new SilverlightPortalPage("Data Structure Status", 1, null, "15a1d048-fbf2-45a7-b2ff-42226c79c44e", new DisplayType[] { DisplayType.Silverlight, DisplayType.Html, DisplayType.HtmlWithSilverlight }));
            result.Add(new SilverlightPortalPage("Orphan Entities", 1, null, "48528d1b-b462-4d00-847e-626427112885", new DisplayType[] { DisplayType.Silverlight, DisplayType.Html, DisplayType.HtmlWithSilverlight }));
            result.Add(new SilverlightPortalPage("Code Compile Results", 1, null, "367bf097-39c1-11e9-b0dc-1c1b0ddcbb2c", new DisplayType[] { DisplayType.Silverlight, DisplayType.Html, DisplayType.HtmlWithSilverlight }));
            result.Add(new SilverlightPortalPage("Code Buckets Install History", 1, null, "79f24441-060e-11ea-b915-a44cc8f56ce3", new DisplayType[] { DisplayType.Silverlight, DisplayType.Html, DisplayType.HtmlWithSilverlight }));
            result.Add(new SilverlightPortalPage("Active Users", 1, null, "8790ba50-8870-11ea-aa95-000d3a94b262", new DisplayType[] { DisplayType.Silverlight, DisplayType.Html, DisplayType.HtmlWithSilverlight }));

            // A new array is built on each call, so callers may change it without affecting later
            // calls.
            return result.ToArray();
        }
    }
}
