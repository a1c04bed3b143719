/*
 * Adds administrator-only maintenance actions and a fixed set of portal pages to a folder.
 * GetFolderActions puts two confirm actions first, one that clears the in-memory flow engines and
 * one that queues packing of stored flow data. It then keeps only the navigation actions from the
 * default behavior's proposal. GetViewPages returns the same ordered list of portal pages on every
 * call, except that the Workflow Queues page depends on a registration check that is made once and
 * kept in a static field.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TorveNor;
using TorveNor.Data.ORMapper;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Actions;
using TorveNor.ServiceLayer.Actions.Common;
using TorveNor.ServiceLayer.Services.ConfigurationStorage;
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.ServiceLayer.Services.Portal;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Utilities;
using System.Text.Json;
namespace TorveNor.Utilities.Profiler.Control {
    public class FlowStepBrowserFolderBehavior : DefaultFolderBehavior {
        /// <summary>
        /// Shared by every instance for the life of the process; null means the registration has
        /// not been checked yet. Once it is set, nothing in this class clears it, so a registration
        /// added later only shows after a restart.
        /// </summary>
        static bool? showWorkQueues;
        /// <summary>
        /// The result holds the admin actions, when present, followed by the navigation actions in
        /// their proposed order; the folder and types arguments are not read.
        /// </summary>
        public override BaseActionType[] GetFolderActions(Folder folder, BaseActionType[] proposedActions, EntityActionType[] types) {
            List<BaseActionType> retVal = new List<BaseActionType>();
            // The admin test reads the root user context's account, not the folder, so the same
            // user sees the same actions in every folder that uses this behavior.
            if (UserContextHolder.GetRootUserContext().GetAccount().IsAdministrator()) {
                retVal.Add(new ConfirmAction("Clear All Memory Data", null,
                    "Warning: Data Loss Possible", "Non Saved Flows May Lose State.  Continue?",
                    () => {
                        //flows
                        foreach (var engine in TorveNor.Design.Flow.FlowEngine.GetFlowEngines(true)) {
                            // Every engine returned by GetFlowEngines(true) is cleared by its
                            // FlowTrackingID. Unsaved flow state in those engines can be lost,
                            // which is what the dialog warns about.
                            TorveNor.Design.Flow.FlowEngine.ClearEngine(engine.FlowTrackingID, true);
                        }
                    }) {DisplayType = ActionDisplayType.Secondary});
                retVal.Add(new ConfirmAction("Pack Flow Data", null,
                    "Warning: Data Loss Possible", "Database should be backed up and users should not be running flows. Continue?",
                    () => {
                        //flows
                        ThreadJobService.AddToQueue(DateTime.Now, new DefaultThreadJob(() => {
                            TorveNor.Design.Flow.FlowEngine.PackAllFlows();
                        }), "Flow Engine Cleanup");
                    })
                    {DisplayType = ActionDisplayType.Secondary});


            }
            // Only NavigateToFolderAction instances survive from the proposed actions. A
            // non-administrator gets nothing else, and a folder with no proposed navigation
            // actions gets an empty array.
            retVal.AddRange(proposedActions.Where(a => a is NavigateToFolderAction));
            return retVal.ToArray();
        }

        public override ViewPageData[] GetViewPages(Folder folder) {
            // The first call pays for one ORM Exists lookup, and later calls reuse the cached
            // answer.
            if (!showWorkQueues.HasValue) {
                showWorkQueues = new ORM<ElementRegistration>().Exists("3eb6ec0f-8530-40fa-b5d9-5b20fb4535b6");
            }
            List<ViewPageData> retVal = new List<ViewPageData>();
            // The order of the Add calls is the order of the returned pages. The first page passes
            // 0 as its second argument and all later pages pass 1, and every page offers the same
            // three display types.
            retVal.Add(new SilverlightPortalPage("Flow Management", 0, null, "5a69ae52-10f6-4a8c-b00b-c2fb99c39064",
                DisplayType.Silverlight, DisplayType.Html, DisplayType.HtmlWithSilverlight));
            retVal.Add(new SilverlightPortalPage("Integration Activities", 1, null, "45bf6bfc-f9d4-43f0-a388-bde7876cebbb",
                DisplayType.Silverlight, DisplayType.Html, DisplayType.HtmlWithSilverlight));
            retVal.Add(new SilverlightPortalPage("Running Flows", 1, null, "c38a7918-a733-49dc-85c0-7b6274923cb3",
                DisplayType.Silverlight, DisplayType.Html, DisplayType.HtmlWithSilverlight));
            if (showWorkQueues.Value) {
                // This page uses the identifier tested above, so it is listed only when that
                // element registration exists.
                retVal.Add(new SilverlightPortalPage("Workflow Queues", 1, null, "3eb6ec0f-8530-40fa-b5d9-5b20fb4535b6",
                    DisplayType.Silverlight, DisplayType.Html, DisplayType.HtmlWithSilverlight));
            }
            retVal.Add(new SilverlightPortalPage("Stored Workflows", 1, null, "46028058-881f-4944-90e7-1d1d908b48a2",
                DisplayType.Silverlight, DisplayType.Html, DisplayType.HtmlWithSilverlight));
            retVal.Add(new SilverlightPortalPage("Recent Flow Results", 1, null, "e05eb64e-2bd3-4101-a3ce-a67945209f80",
                DisplayType.Silverlight, DisplayType.Html, DisplayType.HtmlWithSilverlight));
            retVal.Add(new SilverlightPortalPage("Flow Step Timing", 1, null, "71570c33-973f-4b15-9879-b88932b91678",
                DisplayType.Silverlight, DisplayType.Html, DisplayType.HtmlWithSilverlight));
            retVal.Add(new SilverlightPortalPage("Step Run Stats", 1, null, "39667e8a-122c-4745-be00-bedd5657b1d2",
                DisplayType.Silverlight, DisplayType.Html, DisplayType.HtmlWithSilverlight));
            retVal.Add(new SilverlightPortalPage("Flow and Rule Validation", 1, null, "05df127e-ca35-4a31-867e-c7dfe856fdd9",
                DisplayType.Silverlight, DisplayType.Html, DisplayType.HtmlWithSilverlight));
            retVal.Add(new SilverlightPortalPage("Flow Structure", 1, null, "d44e3526-1057-46fb-bea5-c733ec0dbdc3",
                DisplayType.Silverlight, DisplayType.Html, DisplayType.HtmlWithSilverlight));
            
            return retVal.ToArray();
        }
    }
}
