/*
 * Folder behavior for report output folders. It offers one action, which creates a flow with
 * ReportOutputFlowBehavior. Users cannot pick this behavior, and it names a fixed default cache
 * configuration.
 */
using TorveNor.ServiceLayer.Actions;
using TorveNor.ServiceLayer.Services.ConfigurationStorage;
using TorveNor.ServiceLayer.Services.Folder;
using System.Collections.Generic;
using System.Linq;

namespace TorveNor.Design.Report
{
    public class ReportOutputFolderBehavior : DefaultFolderBehavior
    {
        public override BaseActionType[] GetFolderActions(Folder folder, BaseActionType[] proposedActions, EntityActionType[] types)
        {
            // Ignores proposedActions and types and always returns this single action.
            return new List<BaseActionType>()
            {
                new CreateFlowAction()
                {
                    Name = "Add Report Output Flow",
                    DisplayType = ActionDisplayType.Primary,
                    FlowBehaviourType = typeof(ReportOutputFlowBehavior).FullName
                }
            }.ToArray();
        }

        /// <summary>
        /// Returning false keeps this behavior out of user selection.
        /// </summary>
        public override bool CanBeSetByUser()
        {
            return false;
        }

        protected override string GetDefaultCacheConfigurationName()
        {
            return "Default.MemoryCache";
        }

    }
}
