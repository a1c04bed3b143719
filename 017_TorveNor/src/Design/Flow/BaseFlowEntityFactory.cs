using System;
using System.Linq;
using TorveNor.Data.ORMapper;
using TorveNor.Utilities;
using TorveNor.Design.Flow.Mapping;
using TorveNor.ServiceLayer.Services.ConfigurationStorage;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Design.ConfigurationStorage;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Properties;

#if Internal
using Product_Internal;
#else
#endif

namespace TorveNor.Design.Flow
{
    public abstract class BaseFlowEntityFactory : IFlowEntityFactory
    {
        public abstract string[] GetRootCategories(string flowId, string folderId);
        public abstract string[] GetSubCategories(string[] nodes, string flowId, string folderId);
        public abstract FlowStepToolboxInformation[] GetStepsInformation(string[] nodes, string flowId, string folderId);
        public abstract IFlowEntity CreateStep(string[] nodes, string stepId, StepCreationInfo additionalInfo);
        public abstract FlowStepToolboxInformation[] SearchSteps(string flowId, string folderId, string searchString, int maxRecords);
        public abstract FlowStepToolboxInformation[] GetFavoriteSteps(string flowId, string folderId);

        public virtual FlowStepToolboxInformation[] GetStepsInformationForDataDescription(DataDescription dataDescription, string flowId, string folderId)
        {
            return new FlowStepToolboxInformation[0];
        }

        public virtual FlowStepToolboxInformation[] SearchStepsInformationForDataDescription(DataDescription dataDescription, string flowId, string folderId, string searchString)
        {
            FlowStepToolboxInformation[] allActions = GetStepsInformationForDataDescription(dataDescription, flowId, folderId);
            if(allActions == null || allActions.Length == 0)
            {
                return new FlowStepToolboxInformation[0];
            }
            return allActions.Where(s => s.Label.Contains(searchString)).ToArray();
        }

        public virtual FlowStepToolboxInformation[] FindStepsByAnchorData(string flowSessionId, string stepId)
        {
            return new FlowStepToolboxInformation[0];
        }

        public virtual FlowStepToolboxInformation[] SearchStepsByAnchorData(string flowSessionId, string stepId, string searchString)
        {
            return new FlowStepToolboxInformation[0];
        }
    }

}
