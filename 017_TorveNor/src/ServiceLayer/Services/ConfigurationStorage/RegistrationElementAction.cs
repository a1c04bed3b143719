/*
 * Defines the serializable actions that can be offered on a registered element such as a form,
 * page, report, flow, agent flow or rule. Most classes pass a fixed display name, description and
 * menu category, plus the element's registration id, to their base constructor. They then name the
 * handler that carries the action out: a Silverlight handler resolved from a short name, an MVC
 * handler, or both. Some classes add data-member properties (sample, session, input data, compare
 * path) that travel with the serialized action, and a few override HideInUserPortal.
 * AddRuleUnitTest works differently: it registers a rule-debug context provider when its context
 * id is requested, and when that edit finishes it saves a unit test on Saved and then unregisters
 * the provider.
 */
using System;
using System.Runtime.Serialization;
using System.Xml.Serialization;
using TorveNor.Data.ORMapper;

using TorveNor.ServiceLayer.Actions;
using TorveNor.ServiceLayer.Actions.Common;
using TorveNor.ServiceLayer.Actions.Handlers;
using TorveNor.ServiceLayer.Services.ContextData;

namespace TorveNor.ServiceLayer.Services.ConfigurationStorage
{
    /// <summary>
    /// Intermediate base for actions that also carry a sample id. The flow-editing and rule-editing
    /// actions below derive from it, so SampleId is serialized with them. It sets no handler itself
    /// and leaves that to each subclass.
    /// </summary>
    [DataContract]
    public abstract class RegistrationWithSampleElementAction : RegistrationElementAction
    {
        public RegistrationWithSampleElementAction(string name, string description, string category, string elementRegistrationId)
            : base(name, description, category, elementRegistrationId)
        {
        }

       
        
        /// <summary>
        /// No constructor in this file takes it, so it stays null until a caller assigns it after
        /// construction.
        /// </summary>
        [DataMember]
        public string SampleId 
        {
            get; set;
        }
    }
    /// <summary>
    /// Category is null, as for most of the edit actions. The Silverlight and MVC handlers share
    /// one short handler name.
    /// </summary>
    [DataContract]
    public sealed class EditFormAction : RegistrationElementAction
    {
        public EditFormAction(string elementRegistrationId) : base("Edit Form", "Edits the form", null, elementRegistrationId)
        {
            // The short handler name is resolved through SilverLightActionHandler's default
            // lookup. Every MvcActionHandler in this file is built with the same short name and
            // true as its second argument.
            this.SilverLightActionHandler = SilverLightActionHandler.GetDefaultTypeAssemblyQualifiedName("EditFormActionHandler");
            this.MvcActionHandler = new MvcActionHandler("EditFormActionHandler", true);
        }
    }

    [DataContract]
    public sealed class EditEndFormAction : RegistrationElementAction
    {
        public EditEndFormAction(string elementRegistrationId) : base("Edit End Form", "Edits the end form", null, elementRegistrationId)
        {
            this.SilverLightActionHandler = SilverLightActionHandler.GetDefaultTypeAssemblyQualifiedName("EditEndFormActionHandler");
            this.MvcActionHandler = new MvcActionHandler("EditEndFormActionHandler", true);
        }
    }

    /// <summary>
    /// Only a Silverlight handler is set here, so MvcActionHandler keeps whatever the base
    /// constructor leaves there.
    /// </summary>
    [DataContract]
    public sealed class PreviewEndFormAction : RegistrationElementAction
    {
        public PreviewEndFormAction(string elementRegistrationId) : base("Preview End Form", "Previews the end form", null, elementRegistrationId)
        {
            this.SilverLightActionHandler = SilverLightActionHandler.GetDefaultTypeAssemblyQualifiedName("PreviewEndFormActionHandler");
        }
    }

    [DataContract]
    public sealed class EditFormBackgroundAction : RegistrationElementAction
    {
        public EditFormBackgroundAction(string elementRegistrationId) : base("Edit Form Background", "Edits the form background", null, elementRegistrationId)
        {
            this.SilverLightActionHandler = SilverLightActionHandler.GetDefaultTypeAssemblyQualifiedName("EditFormBackgroundActionHandler");
            this.MvcActionHandler = new MvcActionHandler("EditFormBackgroundActionHandler", true);
        }
    }
    [DataContract]
    public sealed class CreateFormWithBackgroundAction : RegistrationElementAction
    {
        public CreateFormWithBackgroundAction(string elementRegistrationId) : base("Create Form", "Creates a form with this background", null, elementRegistrationId)
        {
            this.SilverLightActionHandler = SilverLightActionHandler.GetDefaultTypeAssemblyQualifiedName("CreateFormWithBackgroundActionHandler");
            this.MvcActionHandler = new MvcActionHandler("CreateFormWithBackgroundActionHandler", true);
        }
    }
    [DataContract]
    public sealed class EditPageAction : RegistrationElementAction
    {
        public EditPageAction(string elementRegistrationId) : base("Edit Page", "Edits the page", null, elementRegistrationId)
        {
            this.SilverLightActionHandler = SilverLightActionHandler.GetDefaultTypeAssemblyQualifiedName("EditPageActionHandler");
            this.MvcActionHandler = new MvcActionHandler("EditPageActionHandler", true);
        }
    }

    [DataContract]
    public sealed class PreviewPageAction : RegistrationElementAction
    {
        /// <summary>
        /// Unlike the edit actions, both page-viewing actions use the "View" category instead of
        /// null.
        /// </summary>
        public PreviewPageAction(string elementRegistrationId) : base("Preview Page", "Previews the page", "View", elementRegistrationId)
        {
            this.SilverLightActionHandler = SilverLightActionHandler.GetDefaultTypeAssemblyQualifiedName("PreviewPageActionHandler");
            this.MvcActionHandler = new MvcActionHandler("PreviewPageActionHandler", true);
        }
    }

    [DataContract]
    public sealed class ShowPageAction : RegistrationElementAction
    {
        public ShowPageAction(string elementRegistrationId) : base("Show Page in New Window", "Shows the page In New Window", "View", elementRegistrationId)
        {
            this.SilverLightActionHandler = SilverLightActionHandler.GetDefaultTypeAssemblyQualifiedName("ShowPageActionHandler");
            this.MvcActionHandler = new MvcActionHandler("ShowPageActionHandler", true);
        }

        /// <summary>
        /// Fixes HideInUserPortal to false for this action. PreviewPageAction does not override it,
        /// so it keeps the base value.
        /// </summary>
        public override bool HideInUserPortal
        {
            get { return false; }
        }
    }

    [DataContract]
    public sealed class EditReportAction : RegistrationElementAction
    {
        public EditReportAction(string elementRegistrationId) : base("Edit Report", "Edits the report", null, elementRegistrationId)
        {
            this.SilverLightActionHandler = SilverLightActionHandler.GetDefaultTypeAssemblyQualifiedName("EditReportActionHandler");
            this.MvcActionHandler = new MvcActionHandler("EditReportActionHandler", true);
        }
    }
    [DataContract]
    public sealed class EditReportViaWizardAction : RegistrationElementAction
    {
        [DataMember]
        public string ElementName
        {
            get;
            set;
        }

        /// <summary>
        /// ElementName is stored as given from the first argument and serialized as a data member.
        /// Only a Silverlight handler is set.
        /// </summary>
        public EditReportViaWizardAction(string elementName, string elementRegistrationId) : base("Edit Report via ReportWizard", "Edits the report via wizard", null, elementRegistrationId) 
        {
            this.ElementName = elementName;
            this.SilverLightActionHandler = SilverLightActionHandler.GetDefaultTypeAssemblyQualifiedName("EditReportViaWizardActionHandler");
        }
    }

    /// <summary>
    /// Not sealed, so EditFlowActionWithSession can reuse its name, description and handlers.
    /// SampleId comes from RegistrationWithSampleElementAction.
    /// </summary>
    [DataContract]
    public class EditFlowAction : RegistrationWithSampleElementAction
    {
        public EditFlowAction(string elementRegistrationId) : base("Edit Flow", "Edits the flow", null, elementRegistrationId)
        {
            this.SilverLightActionHandler = SilverLightActionHandler.GetDefaultTypeAssemblyQualifiedName("EditFlowActionHandler");
            this.MvcActionHandler = new MvcActionHandler("EditFlowActionHandler", true);
        }
    }
    [DataContract]
    public class EditFlowActionWithSession : EditFlowAction
    {
        [DataMember]
        public string SessionId { 
            get;
            set;
        }

        /// <summary>
        /// EditFlowAction's constructor runs first, then Name and Category are overwritten and the
        /// MVC handler is dropped. The action keeps the "Edits the flow" description and only the
        /// Silverlight EditFlowActionHandler. Example: new EditFlowActionWithSession(id, "s1",
        /// "Session A") ends with Name "Session A", SessionId "s1" and MvcActionHandler null.
        /// </summary>
        public EditFlowActionWithSession(string elementRegistrationId, string sessionId, string name) : base(elementRegistrationId)
        {
            this.Name = name;
            this.Category = "Conect to Existing Session";
            // Cleared here because the base constructor has already set it.
            this.MvcActionHandler = null;
            this.SessionId = sessionId;            
        }
    }
    [DataContract]
    public sealed class EditAgentFlowAction : RegistrationElementAction
    {
        public EditAgentFlowAction(string elementRegistrationId) : base("Edit Agent Flow", "Edits the agent flow", null, elementRegistrationId)
        {
            this.SilverLightActionHandler = SilverLightActionHandler.GetDefaultTypeAssemblyQualifiedName("EditAgentFlowActionHandler");
        }
    }

    [DataContract]
    public class DebugFlowAction : RegistrationElementAction
    {
        /// <summary>
        /// The caller supplies the label, while the description and the "Run" category stay fixed.
        /// </summary>
        public DebugFlowAction(string label, string elementRegistrationID) : base(label, "Debugs the flow", "Run", elementRegistrationID)
        {
            this.SilverLightActionHandler = SilverLightActionHandler.GetDefaultTypeAssemblyQualifiedName("DebugFlowActionHandler");
            this.MvcActionHandler = new MvcActionHandler("DebugFlowActionHandler", true);
        }
    }
    /// <summary>
    /// Shares the MVC DebugFlowActionHandler with DebugFlowAction but sets no Silverlight handler.
    /// It derives from RegistrationElementAction directly, so it declares its own SampleId and
    /// fills it from the constructor.
    /// </summary>
    [DataContract]
    public class DebugFlowFromSampleAction : RegistrationElementAction
    {
        public DebugFlowFromSampleAction(string label, string sampleId, string elementRegistrationId) : base(label, "Debugs the flow", "Run", elementRegistrationId)
        {
            this.SampleId = sampleId;
            this.MvcActionHandler = new MvcActionHandler("DebugFlowActionHandler", true);
        }

        [DataMember]
        public string SampleId
        {
            get;
            set;
        }
    }
    [DataContract]
    public class DirectDebugFlowAction : RegistrationElementAction
    {
        /// <summary>
        /// Silverlight-only debug action with the fixed name "Debug Flow".
        /// </summary>
        public DirectDebugFlowAction(string elementRegistrationID) : base("Debug Flow", "Debugs the flow", "Run", elementRegistrationID)
        {
            this.SilverLightActionHandler = SilverLightActionHandler.GetDefaultTypeAssemblyQualifiedName("DirectDebugFlowActionHandler");
        }
    }

    [DataContract]
    public class ProfileFlowAction : RunFlowAction
    {
        /// <summary>
        /// After RunFlowAction's constructor runs, the MVC handler is replaced with
        /// ProfileFlowActionHandler and TestForFlowInputs is set to true. Any Silverlight handler
        /// stays as RunFlowAction leaves it.
        /// </summary>
        public ProfileFlowAction(string elementRegistrationId) : base("Profile Flow", "Run", elementRegistrationId, "Profiles the flow")
        {
            this.MvcActionHandler = new MvcActionHandler("ProfileFlowActionHandler", true);
            this.TestForFlowInputs = true;
        }
    }
    [DataContract]
    public class RunFlowWithDataAction : RegistrationElementAction
    {
        /// <summary>
        /// Backing fields for Data and UsePositionalData. The array is kept by reference, so later
        /// changes to the caller's array show through Data.
        /// </summary>
        private DataPair[] data;
        private bool usePositionalData = false;

        /// <summary>
        /// usePositionalData is optional and defaults to false. data is stored without any check,
        /// so null is kept as null.
        /// </summary>
        public RunFlowWithDataAction(string name, string description, string category, string elementRegistrationID, DataPair[] data, bool usePositionalData = false)
             : base(name, description, category, elementRegistrationID)

        {
            this.data = data;
            this.SilverLightActionHandler = SilverLightActionHandler.GetDefaultTypeAssemblyQualifiedName("RunFlowWithDataActionHandler");
            this.MvcActionHandler = new MvcActionHandler("RunFlowWithDataActionHandler", true);
            this.usePositionalData = usePositionalData;
        }

        /// <summary>
        /// A data member, so the input pairs travel with the serialized action.
        /// </summary>
        [DataMember]
        public DataPair[] Data
        {
            get { return data; }
            set { data = value; }
        }

        [DataMember]
        public bool UsePositionalData
        {
            get { return usePositionalData; }
            set { usePositionalData = value; }
        }

        /// <summary>
        /// Kept visible in the user portal.
        /// </summary>
        public override bool HideInUserPortal
        {
            get
            {
                return false;
            }
        }
    }
    [DataContract]
    public class RunFormWithDataAction : RegistrationElementAction
    {
        /// <summary>
        /// The form id fills the base slot for the element registration id. Only an MVC handler is
        /// set.
        /// </summary>
        public RunFormWithDataAction(string name, string description, string category, string formId)
            : base(name, description, category, formId)
        {

            this.MvcActionHandler = new MvcActionHandler("RunFormWithDataActionHandler", true);
        }
    }

    /// <summary>
    /// Adds no members and no handlers. It runs through the same RunFlowWithDataActionHandler with
    /// the same data, so only its type tells it apart.
    /// </summary>
    [DataContract]
    public class RunFlowWithFileAction : RunFlowWithDataAction
    {
        public RunFlowWithFileAction(string name, string description, string category, string elementRegistrationID, DataPair[] data, bool usePositionalData = false)
            : base(name, description, category, elementRegistrationID, data, usePositionalData)
        {
        }

    }

    [DataContract]
    public class RunAgentFlowAction : RegistrationElementAction
    {
        /// <summary>
        /// Silverlight-only, and made visible in the user portal by the override below.
        /// </summary>
        public RunAgentFlowAction(string elementRegistrationID) : base("Run Agent Flow", "Runs the agent flow", "Run", elementRegistrationID)
        {
            this.SilverLightActionHandler = SilverLightActionHandler.GetDefaultTypeAssemblyQualifiedName("RunAgentFlowActionHandler");
        }
        public override bool HideInUserPortal
        {
            get
            {
                return false;
            }
        }

        
    }
    [DataContract]
    public sealed class RunFlowFromInputAction : RunFlowAction
    {

        /// <summary>
        /// RunFlowAction's single-argument constructor runs first, then Name, Description and
        /// Category are replaced. Handlers stay as the base sets them.
        /// </summary>
        public RunFlowFromInputAction(string elementRegistrationID)
            : base(elementRegistrationID)
        {
            this.Name = "Run Flow From Input";
            this.Description = "Runs the flow with input";
            this.Category = "Run";
        }
    }

    [DataContract]
    public sealed class RunFlowWithFolderIdAction : RunFlowAction
    {

        /// <summary>
        /// Adds nothing to RunFlowAction. Name, category and handlers come from its single-argument
        /// constructor, and the type itself is what tells this action apart.
        /// </summary>
        public RunFlowWithFolderIdAction(string elementRegistrationID)
            : base(elementRegistrationID)
        {
        }
    }


    [DataContract]
    public sealed class CompareFlowsHistoryAction : RegistrationElementAction
    {
        [DataMember]
        public string Title
        {
            get;
            set;
        }

        [DataMember]
        public string[] Path
        {
            get;
            set;
        }


        /// <summary>
        /// The flow id is passed as the element registration id. Description and category are empty
        /// strings rather than null. Title and Path are stored as given.
        /// </summary>
        public CompareFlowsHistoryAction(string flowId, string title, string[] path) : base("Compare Flow Versions", "", "", flowId)
        {
            this.Title = title;
            this.Path = path;
            this.MvcActionHandler = new MvcActionHandler("CompareFlowsHistoryActionHandler", true);
        }
        /// <summary>
        /// The only override in this file that returns true, which hides this action from the user
        /// portal.
        /// </summary>
        public override bool HideInUserPortal
        {
            get
            {
                return true;
            }
        }
    }

    [DataContract]
    public sealed class EditTruthTableAsRuleAction : RegistrationWithSampleElementAction
    {

        /// <summary>
        /// Derives from the sample-carrying base but sets only an MVC handler,
        /// EditTruthTableAsRuleActionHandler, not the shared rule handler.
        /// </summary>
        public EditTruthTableAsRuleAction(string elementRegistrationId) : base("Edit As Rule", "Edits As Rule", null, elementRegistrationId)
        {
            this.MvcActionHandler = new MvcActionHandler("EditTruthTableAsRuleActionHandler", true);
        }
    }

    /// <summary>
    /// Common base for the three rule-editing actions below. Each passes only its name and
    /// description, and all three get the same Silverlight and MVC EditRuleActionHandler.
    /// </summary>
    [DataContract]
    public class BaseEditRuleAction : RegistrationWithSampleElementAction
    {
        public BaseEditRuleAction(string name, string description, string category, string elementRegistrationId) : base(name, description, category, elementRegistrationId)
        {
            this.SilverLightActionHandler = SilverLightActionHandler.GetDefaultTypeAssemblyQualifiedName("EditRuleActionHandler");
            this.MvcActionHandler = new MvcActionHandler("EditRuleActionHandler", true);
        }
    }


    [DataContract]
    public sealed class EditRuleAction : BaseEditRuleAction
    {
        public EditRuleAction(string elementRegistrationId) : base("Edit Rule", "Edits the rule", null, elementRegistrationId)
        {
        }
    }

    [DataContract]
    public sealed class EditTruthTableAction : BaseEditRuleAction
    {
        public EditTruthTableAction(string elementRegistrationId) : base("Edit Truth Table", "Edits the truth table", null, elementRegistrationId)
        {
        }
    }
    [DataContract]
    public sealed class EditRuleTableAction : BaseEditRuleAction
    {
        public EditRuleTableAction(string elementRegistrationId) : base("Edit Rule Table", "Edits the rule table", null, elementRegistrationId)
        {
        }
    }
    
    
    [DataContract]
    public class DebugMatrixRuleAction : RegistrationElementAction
    {
        /// <summary>
        /// The caller supplies the name. The category "Run [Advanced]" matches AddRuleUnitTest's.
        /// </summary>
        public DebugMatrixRuleAction(string actionName, string elementRegistrationID) : base(actionName, "Debugs the matrix rule", "Run [Advanced]", elementRegistrationID)
        {
            this.MvcActionHandler = new MvcActionHandler("DebugMatrixRuleActionHandler", true);
        }
    }

    [DataContract]
    public class AddRuleUnitTest : EditProviderAction
    {
        /// <summary>
        /// Per-instance logger, used only to trace the context id returned by GetContextID.
        /// </summary>
        private readonly Log log = new Log(typeof(AddRuleUnitTest));

        /// <summary>
        /// The OK action name is set to "ADD TEST" and the cancel action name is cleared. No
        /// handler is assigned.
        /// </summary>
        public AddRuleUnitTest(string ruleId) : base("Add Unit Test", "Adds Unit Test for this Rule", "Run [Advanced]")
        {
            this.ruleId = ruleId;
            this.OkActionName = "ADD TEST";
            CancelActionName = null;
        }

        /// <summary>
        /// Rule that the test is added to. Set once in the constructor and read by both
        /// GetContextID and the completion callback. It is not a data member.
        /// </summary>
        private string ruleId;

        /// <summary>
        /// Each call creates and registers a new provider for the current user and rule. Two calls
        /// therefore give two registered contexts with separate ids, and each one is removed only
        /// when its own completion callback runs.
        /// </summary>
        public override string GetContextID()
        {
            var provider = TorveNor.Design.Flow.Service.Debugging.RuleDebugService.Instance.CreateContextForAddUnitTest(ServiceLayer.Utilities.UserContextHolder.GetCurrent(), ruleId);

            // Subscribed before registration, so the provider already has the callback by the time
            // it can be reached through its context id.
            provider.BeforeEditComplete += BeforeProviderEditCompleted;
            var contextId = TorveNor.Design.Properties.ContextProviderRegistration.RegisterContext(provider);
            log.Debug("context provider registered with context id = {0}", contextId);
            return contextId;
        }

        private void BeforeProviderEditCompleted(Design.Properties.IContextProvider sender, Design.Properties.ContextProviderEditCompleteEventArgs args)
        {
            var provider = sender as TorveNor.Design.Properties.DynamicObjectContextProvider;
            // The type check and the throw sit outside the try, so a provider of any other type is
            // not unregistered here.
            if (provider == null)
            {
                throw new ArgumentException("DynamicObjectContextProvider must be passed in on sender", "sender");
            }

            try
            {
                TorveNor.Design.Properties.EditCompleteType result = args.Result;
                // Only a Saved result writes the unit test. The user context used is the one
                // current at completion time, not the one that created the provider. Any other
                // result goes straight to cleanup.
                if (result == TorveNor.Design.Properties.EditCompleteType.Saved)
                {
                    TorveNor.Design.Flow.Service.Debugging.RuleDebugService.Instance.AddUnitTestFromContext(ServiceLayer.Utilities.UserContextHolder.GetCurrent(), ruleId, provider);
                }
            }
            finally
            {
                // Runs whether saving succeeded, threw or was skipped, so each completion removes
                // the registration made in GetContextID. An exception from AddUnitTestFromContext
                // still propagates after this runs.
                TorveNor.Design.Properties.ContextProviderRegistration.UnregisterProvider(provider.ContextID);
            }
        }
    }
}
