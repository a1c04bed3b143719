/*
 * Sets up a custom form step to be shown in the user's session and supplies the data both of its
 * default editors open with. GetDefaultEditorData wraps a factory for the step's edit context,
 * together with a facade over this step, in a DefaultEditorFacade. It hands the editor only the
 * resulting context id, and the HTML editor reuses the same data. The context can only be built
 * once the step sits in a flow with an edit session.
 */
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Flow.Mapping;
using TorveNor.Design.Properties;
using TorveNor.Design.Flow.Service;
using TorveNor.ServiceLayer.Services.ContextData;
using TorveNor.ServiceLayer.Utilities;

namespace TorveNor.Design.Flow.CoreSteps
{
    /// <summary>
    /// Default Custom Form Step shown in the user's session; its default editor edits the step
    /// through the DefaultShownCustomFormFacade.
    /// </summary>
    [AutoRegisterStep("Show External Form", new[]{"Designer Entities", "Forms [Interaction]"}), Writable]
    public class DefaultShownCustomForm : DefaultCustomFormStep, IStepWithDefaultEditor, IStepWithDefaultHtmlEditor
    {
        public DefaultShownCustomForm()
        {
            // Set in the constructor so that a newly created step is assigned in the session.
            this.FormAssignmentType = FormAssignmentType.InSession;
        }

        [PropertyHidden]
        public string DefaultEditorClass
        {
            get
            {
                return "Silverdark.Designers.Flows.Editors.DefaultContextBasedEditor, silverdark.designer, Version=1.0.0.0, Culture=neutral, PublicKeyToken=null";
            }
        }

        public DataPair[] GetDefaultEditorData()
        {
            // The context factory is passed as a delegate, so it runs only when the generator
            // calls it, not here.
            DefaultEditorFacade facadeGenerator
                = new DefaultEditorFacade(
                    this.CreateFullDefaultEditorContext,
                    new DefaultShownCustomFormFacade(this));

            return new[]
                       {
                           new DataPair("ContextId", (object)facadeGenerator.GetContextId())
                       };
        }

        public string DefaultHtmlEditorClass
        {
            get
            {
                return "$DP.Designers.Flows.ContextBasedStepDefaultEditor";
            }
        }

        public DataPair[] GetDefaultHtmlEditorData()
        {
            return this.GetDefaultEditorData();
        }

        private IContextProvider CreateFullDefaultEditorContext()
        {
            // Returns null for a step not attached to a flow step and flow, since the edit context
            // is looked up by the flow's edit session id and the step's id.
            if (this.FlowStep == null || this.Flow == null)
            {
                return null;
            }

            return ContextProviderRegistration.Get(
                FlowEditService.Instance.GetEditContextForStep(
                    UserContextHolder.GetCurrent(),
                    this.Flow.EditSessionId,
                    this.FlowStep.Id,
                    true),
                true,
                true,
                false);
        }
    }
}
