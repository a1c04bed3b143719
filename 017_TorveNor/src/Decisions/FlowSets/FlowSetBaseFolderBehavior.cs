/*
 * Gives rule set folders the "Flow/Rule Set Visualization" page as their default page whenever the
 * folder has no default page name of its own, and collapses the portal actions bar by default.
 * FlowSetTemplateFolderBehavior derives from this class and reuses the page name and id.
 */
using System;
using TorveNor;
using TorveNor.Design;
using TorveNor.Design.Flow;
using TorveNor.Design.Flow.RuleSet;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Actions.Common;
using TorveNor.ServiceLayer.Services.ConfigurationStorage;
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.Utilities;
using TorveNor.ServiceLayer.Services.Administration;
using TorveNor.ServiceLayer.Actions;
using TorveNor.Data.ORMapper;

namespace Decisions.FlowSets
{
    public class FlowSetBaseFolderBehavior : DesignerProjectFolder
    {
        public const string FLOWSET_DESIGNER_PAGENAME = "Flow/Rule Set Visualization";
        public const string FLOWSET_DESIGNER_PAGEID = "abc22d23-01d4-11e9-9366-f8633fdc1c65";

        public override string GetDefaultPageName(Folder folder)
        {
            // A null folder and an empty DefaultPageName both fall back to the visualization page,
            // so callers always get a page name.
            if (String.IsNullOrEmpty(folder?.DefaultPageName))
            {
                return FLOWSET_DESIGNER_PAGENAME;
            }

            return folder.DefaultPageName;
        }

        public override PortalActionsBarVisibility DefaultActionsVisibility => PortalActionsBarVisibility.Collapse;
    }
}
