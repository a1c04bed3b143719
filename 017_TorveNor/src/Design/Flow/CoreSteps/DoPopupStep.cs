/*
 * Defines a flow step that sends a popup notification, plus a facade through which the default
 * editor edits its subject and message. At run time the step picks a target account, optionally
 * attaches one entity reference built from the EntityTypeName and EntityId inputs, sends the popup
 * as the system user, and reports the single outcome Done. The editor path builds a
 * DefaultEditorFacade from a context factory and a DoPopupStepFacade. That facade stores Subject
 * and Message as constant input mappings on the step's FlowStep.
 */
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Flow.Mapping;
using TorveNor.Design.Flow.Mapping.InputImpl;
using TorveNor.Design.Flow.Service;
using TorveNor.Design.Flow.StepImplementations;
using TorveNor.Design.Properties;
using TorveNor.Design.Properties.Attributes;
using TorveNor.Design.Report;
using TorveNor.ServiceLayer.Services.ContextData;
using TorveNor.ServiceLayer.Services.Notifications;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Utilities;
using System;
using System.Linq;

namespace TorveNor.Design.Flow.CoreSteps
{
    [ShapeImageAndColorProvider(null, "flow step images|communication.svg")]
    [AutoRegisterStep("Show Popup", "Message", typeof(string), false, new string[] { "Communication", "Notification" })]
    [Writable()]
    public sealed class DoPopupStep
        : BaseFlowAwareStep, ISyncStep, IDataConsumer, IStepWithDefaultEditor, IStepWithDefaultHtmlEditor, IDefaultInputMappingStep, IDataConsumerMetadataProvider
    {
        // Copied onto each NotificationMessage that Run sends.
        [WritableValue]
        PopupLocation popupLocation;

        [WritableValue]
        private bool specifyUser = false;

        [WritableValue]
        private string notifyAccountId = null;

        // When true and NotifyAccount is non-empty, Run sends to that account instead of the
        // current user. NotifyAccount's visibility is tied to this flag by its
        // BooleanPropertyHidden attribute.
        [PropertyClassification(new[] { "Deliver To" }, "Specify User", 0)]
        public bool SpecifyUser
        {
            get => this.specifyUser;
            set
            {
                this.specifyUser = value;
                this.OnPropertyChanged(nameof(SpecifyUser));
            }
        }

        [BooleanPropertyHidden("SpecifyUser", false)]
        [PropertyClassification(new[] { "Deliver To" }, "Notify Account", 1)]
        [SelectAccountEditor]
        public string NotifyAccount
        {
            get => this.notifyAccountId;
            set
            {
                this.notifyAccountId = value;
                this.OnPropertyChanged(nameof(NotifyAccount));
            }
        }

        [PropertyClassification(new[] { "Deliver To" }, "Popup Location", -1)]
        public PopupLocation PopupLocation
        {
            get { return popupLocation; }
            set { popupLocation = value; this.OnPropertyChanged(nameof(this.PopupLocation)); }
        }

        // Declares the four string inputs that Run reads by these exact names. A new array is
        // built on each get.
        public DataDescription[] InputData
        {
            get
            {
                return new DataDescription[]
                {
                    new DataDescription(new QuameVex(typeof(string)), "Subject"),
                    new DataDescription(new QuameVex(typeof(string)), "Message"),
                    new DataDescription(new QuameVex(typeof(string)), "EntityTypeName"),
                    new DataDescription(new QuameVex(typeof(string)), "EntityId"),
                };
            }
        }

        // Run always returns Done, so this single scenario is the only outcome.
        public override OutcomeScenarioData[] OutcomeScenarios
        {
            get
            {
                return new OutcomeScenarioData[]
                {
                    new OutcomeScenarioData("Done")
                };
            }
        }

        public ResultData Run(StepStartData data)
        {
            // Prefers the topmost non-system user's account and falls back to the root context
            // when there is none.
            string accountId = (UserContextHolder.GetTopNonSystemUserContext() ?? UserContextHolder.GetRootUserContext()).GetAccount().AccountID;

            // Both checks are needed: if SpecifyUser is on but NotifyAccount is empty, the popup
            // still goes to the current user.
            if (this.specifyUser && !string.IsNullOrEmpty(this.NotifyAccount))
            {
                accountId = this.NotifyAccount;
            }

            // Stays empty unless both entity inputs are present and the type name resolves. An
            // unknown type name yields no attachment rather than an error.
            EntityReportAction[] attachedEntities = new EntityReportAction[0];
            if(data["EntityTypeName"] != null && data["EntityId"] != null)
            {
                // A non-string EntityTypeName reaches the lookup as null through the as cast.
                Type foundType = TypeUtilities.FindTypeByFullName(data["EntityTypeName"] as string);
                if(foundType != null)
                {
                    attachedEntities = new EntityReportAction[]
                    {
                        new EntityReportAction(foundType, data["EntityId"] as string)
                    };
                }
            }

            // Sent under a new SystemUserContext rather than the caller's context and addressed by
            // account ID. A Subject or Message that is not a string arrives as null.
            NotificationService.Instance
                .SendPopupNotificationToAccount(
                    new SystemUserContext(),
                    accountId,
                    UserIdentifierType.AccountID,
                    new NotificationMessage(data.Data["Subject"] as string, data.Data["Message"] as string)
                        {ActionEntities = attachedEntities, PopupLocation = this.popupLocation}
                );

            return new ResultData("Done");
        }

        // Names the editor type by its assembly-qualified string, so the type is found by name
        // rather than referenced directly.
        [PropertyHidden()]
        public string DefaultEditorClass { get { return "Silverdark.Designers.Flows.Editors.DefaultContextBasedEditor, silverdark.designer, Version=1.0.0.0, Culture=neutral, PublicKeyToken=null"; } }

        public DataPair[] GetDefaultEditorData()
        {
            // The context factory is passed as a delegate and is not called here. The facade binds
            // the editor to this step's input mappings.
            DefaultEditorFacade def = new DefaultEditorFacade(this.CreateFullDefaultEditorContext, new DoPopupStepFacade(this));

            return new DataPair[] { new DataPair("ContextId", def.GetContextId()) };
        }

        public string DefaultHtmlEditorClass { get { return "$DP.Designers.Flows.ContextBasedStepDefaultEditor"; } }

        // The HTML editor receives the same ContextId data as the default editor.
        public DataPair[] GetDefaultHtmlEditorData()
        {
            return this.GetDefaultEditorData();
        }

        private IContextProvider CreateFullDefaultEditorContext()
        {
            // Without a placed FlowStep and an owning Flow there is no edit session to look up, so
            // no context is supplied.
            if (this.FlowStep == null || this.Flow == null)
            {
                return null;
            }

            return ContextProviderRegistration.Get(FlowEditService.Instance.GetEditContextForStep(UserContextHolder.GetCurrent(), this.Flow.EditSessionId, this.FlowStep.Id, true), true, true);
        }

        // Marks the two entity inputs as ignored by default, so a new step starts without an
        // entity attachment.
        public IInputMapping[] DefaultInputs
        {
            get => new IInputMapping[]
            {
                new IgnoreInputMapping() { InputDataName = "EntityTypeName" },
                new IgnoreInputMapping() { InputDataName = "EntityId" },
            };
        }

        // Groups Subject and Message under Inputs with orders -100 and -99, so Subject comes
        // before Message. Any other input returns null.
        public DataDescriptionInformation GetDataDescriptionInfo(DataDescription data)
        {
            if (data.Name == "Subject")
            {
                return new DataDescriptionInformation(new string[] { "Inputs" }, -100);
            }
            else if (data.Name == "Message")
            {
                return new DataDescriptionInformation(new string[] { "Inputs" }, -99);
            }
            return null;
        }
    }

    [ValidationRules]
    public sealed class DoPopupStepFacade
    {
        DoPopupStep step;

        public DoPopupStepFacade(DoPopupStep step)
        {
            this.step = step;
        }

        [PropertyClassification(10, "Subject", "Notification Settings")]
        [RequiredProperty("Subject is required")]
        [Focus]
        public string Subject
        {
            get
            {
                if(this.step.FlowStep != null)
                {
                    // A missing InputMapping array is treated as empty. A non-constant mapping for
                    // Subject, or no FlowStep at all, yields an empty string.
                    var param = (this.step.FlowStep.InputMapping ?? new IInputMapping[0]).FirstOrDefault(m => m.InputDataName == nameof(Subject)) as ConstantInputMapping;
                    if(param != null)
                    {
                        return param.Value as string;
                    }
                }

                return string.Empty;
            }
            set
            {
                if(this.step.FlowStep != null)
                {
                    // Each set passes a new constant mapping to AddInputMapping. Setting a value
                    // with no FlowStep throws rather than dropping the value.
                    this.step.FlowStep.AddInputMapping(new ConstantInputMapping() { InputDataName = nameof(Subject), Value = value });
                }
                else
                {
                    throw new InvalidOperationException("Flow step not found.");
                }
            }
        }

        [PropertyClassification(20, "Message", "Notification Settings")]
        [LongTextPropertyEditor()]
        [RequiredProperty("Message is required")]
        public string Message
        {
            get
            {
                if (this.step.FlowStep != null)
                {
                    // Same lookup as Subject, keyed by the Message name.
                    var param = (this.step.FlowStep.InputMapping ?? new IInputMapping[0]).FirstOrDefault(m => m.InputDataName == nameof(Message)) as ConstantInputMapping;
                    if (param != null)
                    {
                        return param.Value as string;
                    }
                }
                return string.Empty;
            }
            set
            {
                if(this.step.FlowStep != null)
                {
                    this.step.FlowStep.AddInputMapping(new ConstantInputMapping() { InputDataName = nameof(Message), Value = value });
                }
                else
                {
                    throw new InvalidOperationException("Flow step not found.");
                }
            }
        }
    }
}
