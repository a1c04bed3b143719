using System;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Flow.Interface;
using TorveNor.Design.Flow.Mapping;
using System.Collections.Generic;
using TorveNor.Design.Flow.Mapping.InputImpl;
using TorveNor.Design.Properties;
using TorveNor.ServiceLayer.Services.ConfigurationStorage;
using TorveNor.Utilities.validation.Rules;

namespace TorveNor.Design.Flow.CoreSteps
{
    /// <summary>
    /// Base for steps that point at a registered element by id. The id may be fixed at design time
    /// or supplied at run time through the TargetId input.
    /// </summary>
    [ValidationRules]
    [Writable]
    public abstract class ElementRegistrationStepBase : BaseFlowAwareStep, IDataConsumer, IAddedToFlow
    {
        private string registrationId;

        [WritableValue]
        private string name;

        [WritableValue]
        private DataDescription[] inputData;

        [WritableValue]
        private OutcomeScenarioData[] outcomeData;

        protected abstract ElementType EditorRegistrationType { get; }

        /// <summary>
        /// Runs after RegistrationId changes through its setter. Subclasses override it to reload
        /// the inputs and outcomes of the selected element.
        /// </summary>
        internal virtual void RefreshRegistration(bool createMappings) { }

        protected ElementRegistrationStepBase () { }
        protected ElementRegistrationStepBase (string registrationId) : this(registrationId, false) { }
        protected ElementRegistrationStepBase (ElementRegistration registration) : this(registration.ComponentRegistrationId) { }
        /// <summary>
        /// Passing true stores the id without calling RefreshRegistration. This lets a caller build
        /// the step without loading the registered element.
        /// </summary>
        protected ElementRegistrationStepBase(string registrationId, bool avoidRefreshingRegistration)
        {
            if (avoidRefreshingRegistration)
            {
                this.registrationId = registrationId;
            }
            else
            {
                RegistrationId = registrationId;
            }
        }

        public void SetRegistrationIdWithoutRefresh(string newRegistrationId)
        {
            registrationId = newRegistrationId;
        }

        protected virtual string UnspecifiedRegistrationName => $"[{EditorRegistrationType} Unspecified]";

        /// <summary>
        /// The {0} placeholder takes the registered element's name in AddedToFlow.
        /// </summary>
        protected virtual string FlowStepNameMask => $"[{EditorRegistrationType}] {{0}}";

        protected virtual string EditorShowPickerName => $"Pick or Create {EditorRegistrationType}";

        protected virtual string EditorShowDesignerName => $"Edit {EditorRegistrationType}";

        [WritableValue]
        private bool allowRuntimeSelection = false;
        
        [PropertyClassification(2, "Runtime Selection Enabled", new []{"Advanced"})]
        public virtual bool AllowRuntimeSelection { 
            get {
                return allowRuntimeSelection;
            } 
            set {
                this.ChangeProperty(ref allowRuntimeSelection, value, nameof(AllowRuntimeSelection));
            }
		}

        public const string TARGET_ID_CONSTANT = "TargetId";
        /// <summary>
        /// With runtime selection off, this returns the fixed id. With it on, it returns only the
        /// TargetId value from the start data, or null if that is absent. A TargetId that is not a
        /// string also comes back as null.
        /// </summary>
        public string GetRegistrationID(StepStartData data)
        {
            if (!allowRuntimeSelection)
                return RegistrationId;
            else
            {
                if (!data.Data.ContainsKey(TARGET_ID_CONSTANT))
                    return null;
                else
                    return data.Data[TARGET_ID_CONSTANT] as string;
            }
        }

        [PropertyHidden]
        [EmptyStringRule("No registration selected.")]
        public virtual string RegistrationId
        {
            get
            {
                return registrationId;
            }
            set
            {
                // Setting the same id again does nothing, so no refresh and no change events fire.
                if (registrationId == value) return;
                registrationId = value;
                RefreshRegistration(false);
                OnPropertyChanged(nameof(RegistrationId));
                OnPropertyChanged("RegistrationIdInfo");
            }
        }

        [PropertyHidden]
        public virtual DataDescription[] InputData
        {
            get
            {
                List<DataDescription> data = new List<DataDescription>();
                if (inputData != null) data.AddRange(inputData);
                // TargetId is added as a non-nullable string input only while runtime selection is
                // on. This lets the caller supply the id for GetRegistrationID.
                if (allowRuntimeSelection) data.Add(new DataDescription(new QuameVex(typeof(string)), TARGET_ID_CONSTANT, false));
                return data.ToArray();
            }
        }

        protected DataDescription[] GetRegistrationInputData()
        {
            return inputData ?? new DataDescription[0];
        }

        [PropertyHidden]
        public override OutcomeScenarioData[] OutcomeScenarios
        {
            get
            {
                return outcomeData ?? new OutcomeScenarioData[0];
            }
        }

        #region IAddedToFlow Members

        /// <summary>
        /// Names the flow step from the mask and the stored name, or uses the "Unspecified" label
        /// when no name is stored.
        /// </summary>
        public virtual void AddedToFlow()
        {
            if (!string.IsNullOrEmpty(name))
            {
                this.FlowStep.Name = String.Format(this.FlowStepNameMask, name);
            }
            else
            {
                this.FlowStep.Name = UnspecifiedRegistrationName;
            }
        }

        public virtual void RemovedFromFlow() { }

        #endregion
    }
}
