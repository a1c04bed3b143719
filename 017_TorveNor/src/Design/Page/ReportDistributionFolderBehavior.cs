/*
 * Folder behavior for report distribution folders. It narrows the proposed actions and adds one
 * action that creates a report distribution flow.
 */
using System.Collections.Generic;
using System.Linq;
using TorveNor.ServiceLayer.Actions;
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.ServiceLayer.Actions.Common;
using TorveNor.Design.Flow;
using TorveNor.ServiceLayer.Services.ConfigurationStorage;
using TorveNor.Design.Flow.Mapping;
using TorveNor.Data.ORMapper;
using TorveNor.Design.ConfigurationStorage;
using TorveNor.Design.ConfigurationStorage.Attributes;

namespace TorveNor.Design.Page
{
    public class ReportDistributionFolderBehavior : DesignerProjectFolder
    {
        public override BaseActionType[] GetFolderActions(Folder folder, BaseActionType[] proposedActions, EntityActionType[] types)
        {
            List<BaseActionType> folderBehaviors = new List<BaseActionType>();

            // Manage-category actions are added first, so they come before the create action in
            // the returned array.
            folderBehaviors.AddRange(proposedActions.Where(a => a.Category == "Manage"));

            CreateFlowAction createReportDistributionAction = new CreateFlowAction();
            createReportDistributionAction.Name = "Create Report Distribution Flow";
            createReportDistributionAction.Order = 0;
            createReportDistributionAction.BaseName = "Report Distribution Flow";
            createReportDistributionAction.DisplayType = ActionDisplayType.Primary;
            // Stored as the full type name string, so the flow behavior is named by text rather
            // than by a type reference.
            createReportDistributionAction.FlowBehaviourType = typeof(ReportDistributionFlowBehavior).FullName;
            folderBehaviors.Add(createReportDistributionAction);

            // Folder navigation actions go last. Any proposed action that is neither Manage nor
            // navigation is left out, so the result holds only these three groups in this order.
            folderBehaviors.AddRange(proposedActions.Where(a => a is NavigateToFolderAction));
            return folderBehaviors.ToArray();
        }
    }
}
