/*
 * Folder behavior for rule-set result folders. From the base folder actions it keeps only
 * navigation actions, adds a primary "Run All" action and shows two portal pages.
 */
using TorveNor.ServiceLayer.Actions.Common;
using TorveNor.ServiceLayer.Services.Folder;
using System.Collections.Generic;
using System.Linq;

using AbstractFolder = TorveNor.ServiceLayer.Actions.BaseActionType;
using TorveNor.Design.Flow.RuleSet;
using TorveNor.Utilities;

namespace Decisions.FlowSets
{
    public class RuleSetResultsFolder : DefaultFolderBehavior
    {
        public override AbstractFolder[] GetFolderActions(Folder folder, AbstractFolder[] proposedActions, TorveNor.ServiceLayer.Actions.EntityActionType[] types)
        {
            List<AbstractFolder> actions = new List<AbstractFolder>();
            // Every other base action, such as create or edit, is filtered out here.
            actions.AddRange(base.GetFolderActions(folder, proposedActions, types).Where(a => a is NavigateToFolderAction).ToArray());
            actions.Add(new SimpleAction("Run All", null, (SimpleDelegate)delegate
            {
                // Unlike the per-item action in RuleSetResultData, this passes the folder's id
                // rather than a rule set id.
                RuleSetUtility.RerunInterceptRules(folder.EntityFolderID, null);
            })
            {
                Order = -100,
                DisplayType = TorveNor.ServiceLayer.Actions.ActionDisplayType.Primary
            });
            return actions.ToArray();
        }

        public override ViewPageData[] GetViewPages(Folder folder)
        {
            // The pages are ordered 0 and 1. Each passes the same identifier for both portal
            // arguments and can render as HTML or Silverlight.
            return new ViewPageData[]
            {
				// Intercepted
				new SilverlightPortalPage("Intercepted Results", 0, "f263349a-ad47-4383-83f2-c078a0e252e8", "f263349a-ad47-4383-83f2-c078a0e252e8")
				{
					DisplayType = new DisplayType[]
					{
						DisplayType.Html, DisplayType.Silverlight
					}
				},
				// All
				new SilverlightPortalPage("All Results", 1, "9b89b58b-792b-4d8c-a1f3-9a0cdabb8612", "9b89b58b-792b-4d8c-a1f3-9a0cdabb8612")
				{
					DisplayType = new DisplayType[]
					{
						DisplayType.Html, DisplayType.Silverlight
					}
				}
            };
        }
    }
}
