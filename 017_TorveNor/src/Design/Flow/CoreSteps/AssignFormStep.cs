/*
 * A form-based flow step whose constructor marks the form as Assigned, and which tells the
 * designer which desktop and HTML default editors to open. Both editor entry points return the
 * same data: a single "ContextId" pair produced by a DefaultEditorFacade. That facade is built
 * from this step's edit-context factory and an AssignFormStepFacade wrapping the step.
 */
using System;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Flow.Mapping;
using TorveNor.Design.Flow.Mapping.InputImpl;
using TorveNor.Design.Flow.Service;
using TorveNor.Design.Properties;
using TorveNor.ServiceLayer.Services.ContextData;
using TorveNor.ServiceLayer.Utilities;

namespace TorveNor.Design.Flow.CoreSteps
{
    [Writable]
    [AutoRegisterStep("Add Task", "Designer Entities", "Forms [Interaction]", "Default")]
    public class AssignFormStep : FormWrapperStep, IStepWithDefaultEditor, IStepWithDefaultHtmlEditor
    {
        [PropertyHidden]
        public string DefaultEditorClass
        {
            get
            {
                return "Welnotec.Designers.Flows.Editors.AssignFormStepEditor, welnotec.designer, "
                       + "Version=1.0.0.0, Culture=neutral, PublicKeyToken=null";
            }
        }

        /// <summary>
        /// Each call builds a new AssignFormStepFacade over this step, and that facade subscribes
        /// to the step's PropertyChanged. CreateFullDefaultEditorContext is passed as a delegate,
        /// not called here. The result holds exactly one pair, keyed "ContextId".
        /// </summary>
        public DataPair[] GetDefaultEditorData()
        {
            DefaultEditorFacade facadeGenerator
                = new DefaultEditorFacade(
                    this.CreateFullDefaultEditorContext,
                    new AssignFormStepFacade(this));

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

        /// <summary>
        /// Delegating here gives the HTML editor the same ContextId pair as the desktop editor.
        /// </summary>
        public DataPair[] GetDefaultHtmlEditorData()
        {
            return this.GetDefaultEditorData();
        }

        /// <summary>
        /// Gives null until the step has both a FlowStep and a Flow. After that, it fetches the
        /// edit context for this step id within the flow's edit session, for the current user, and
        /// registers it through ContextProviderRegistration.
        /// </summary>
        private IContextProvider CreateFullDefaultEditorContext()
        {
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

        public AssignFormStep()
        {
            // Starts every new step as Assigned, the same value the facade's setters force later.
            this.FormAssignmentType = FormAssignmentType.Assigned;
        }
    }
}
