/*
 * Service for toolbox help entries, reached through Instance. Instance asks ServicesHolder for the
 * registered IToolboxHelpService and supplies a new ToolboxHelpService as the factory. Help for an
 * element registration or a flow step is read through HelpDataService. Edited text is written to
 * the ToolboxHelp store, and FetchAllHelp creates a GetHelpServiceJob and calls its Run method.
 */
using TorveNor.Design.Flow;
using TorveNor.Design.Flow.Service;
using TorveNor.Design.Properties;
using TorveNor.Design.Properties.Help;
using TorveNor.Data.ORMapper;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Utilities;
using System;


namespace TorveNor.Design.ToolboxFilter
{
    [AutoRegisterService("ToolboxHelpService", typeof(IToolboxHelpService))]
    [RegisterUser]
    public class ToolboxHelpService : IToolboxHelpService
    {
        private ORM<ToolboxHelp> orm = new ORM<ToolboxHelp>();

        public static IToolboxHelpService Instance
        {
            get
            {
                return ServicesHolder.GetService<IToolboxHelpService>(() => { return new ToolboxHelpService(); });
            }
        }
        /// <summary>
        /// The entry must already exist, since it is fetched by id and updated in place. IsEdited
        /// is set to true on every edit.
        /// </summary>
        public void UpdateHelpText(AbstractUserContext user, string toolboxHelp, string helpText)
        {
            if (String.IsNullOrEmpty(toolboxHelp)) { throw new ArgumentNullException("toolboxHelp"); }
            ToolboxHelp entry = orm.Fetch(toolboxHelp);
            entry.HelpText = helpText;
            entry.IsEdited = true;

            orm.Store(entry);
        }

        public ToolboxHelpDisplayData GetByElementRegistrationId(AbstractUserContext user, string elementRegistrationId)
        {
            if (String.IsNullOrEmpty(elementRegistrationId)) { throw new ArgumentNullException("elementRegistrationId"); }

            return HelpDataService.GetHelp(elementRegistrationId);
            
        }

        public ToolboxHelpDisplayData GetByFlowStepId(AbstractUserContext user, string flowSessionId, string stepId)
        {
            if (String.IsNullOrEmpty(flowSessionId)) { throw new ArgumentNullException("flowSessionId"); }
            if (String.IsNullOrEmpty(stepId)) { throw new ArgumentNullException("stepId"); }

            // The flow is loaded from the editing session named by flowSessionId, and the step is
            // then looked up in that flow by its id.
            Flow.Flow existing = BaseEditService<Flow.Flow, FlowStep>.GetFlowFromSession(flowSessionId, true);
            FlowStep step = existing.GetStepById(stepId);
            
            return HelpDataService.GetHelp(step);
        }

        public void FetchAllHelp()
        {
            var job = new GetHelpServiceJob();
            job.Run();
        }
    }
}
