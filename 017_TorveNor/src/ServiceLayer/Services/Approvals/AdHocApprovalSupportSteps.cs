/*
 * Loads a stored configuration element by id under a system user context and, only when it is a
 * flow, rewrites the constant inputs of its data-creation steps with a given chain id, form title
 * and process description. The flow is deserialized from the element's data, edited in memory,
 * serialized back onto the element and then saved. An element of any other entity kind is left
 * untouched and not saved.
 */
namespace TorveNor.ServiceLayer.Services.Approvals
{
    using TorveNor.Design.Flow;
    using TorveNor.Design.Flow.CoreSteps;
    using TorveNor.Design.Flow.StepImplementations;
    using TorveNor.ServiceLayer.Services.ConfigurationStorage;
    using TorveNor.ServiceLayer.Utilities;
    using System;

    [Obsolete("Approval Chain concept is not supported since 7.5 version and will be removed in future versions")]
    public class AdHocApprovalSupportSteps
    {
        /// <summary>
        /// These names are matched exactly and case-sensitively against each input's InputDataName;
        /// inputs with other names keep their values.
        /// </summary>
        private const string VAR_NAME_APP_CHAIN_ID = "Approval Chain Id";
        private const string VAR_NAME_FORM_TITLE = "Form Title";
        private const string VAR_NAME_PROC_DESC = "Process Description";

        [ShapeImageAndColorProvider(null, "flow step images|setup_saved_ad_hoc_approval_flow_settings.svg")]
        public void SetupSavedAdHocApprovalFlowSettings(string newFlowId, string approvalChainId, string formTitle, string processDescriptionToShow)
        {
            // Both the lookup and the save run under this system context, not under any caller's
            // identity.
            SystemUserContext user = new SystemUserContext();
            var element = ConfigurationStorageService.GetInternal(user, newFlowId);
            if (element.GetEntityShortName() == "Flow")
            {
                var flow = (Flow)TorveNor.Design.ConfigurationStorage.ObjectGraphSerializer.Deserialize(element.GetData(), TorveNor.Design.ConfigurationStorage.DataGraph.ReferenceUpdatePolicy.ForceUpdate);
                foreach (FlowStep step in flow.Steps)
                {
                    // IsAssignableFrom also matches steps whose wrapped step derives from
                    // CreateDataStep, not only that exact type.
                    if (typeof(CreateDataStep).IsAssignableFrom(step.WrappedStep.GetType()))
                    {
                        foreach (var input in step.InputMapping)
                        {
                            // A matching input must be a ConstantInputMapping, otherwise the cast
                            // throws InvalidCastException and nothing is saved.
                            if (input.InputDataName == VAR_NAME_APP_CHAIN_ID)
                            {
                                ((TorveNor.Design.Flow.Mapping.InputImpl.ConstantInputMapping)input).Value = approvalChainId;
                            }
                            if (input.InputDataName == VAR_NAME_FORM_TITLE)
                            {
                                ((TorveNor.Design.Flow.Mapping.InputImpl.ConstantInputMapping)input).Value = formTitle;
                            }
                            if (input.InputDataName == VAR_NAME_PROC_DESC)
                            {
                                ((TorveNor.Design.Flow.Mapping.InputImpl.ConstantInputMapping)input).Value = processDescriptionToShow;
                            }
                        }
                    }
                }
                // Without writing the serialized flow back onto the element, the edits would exist
                // only in the local flow object and Save would store the old data.
                element.SetData(TorveNor.Design.ConfigurationStorage.ObjectGraphSerializer.Serialize(flow));
                ConfigurationStorageService.Instance.Save(user, element);
            }
        }
    }
}
