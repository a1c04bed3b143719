/*
 * Base for flow steps that stand for a registered element, identified by a registration id. It
 * keeps the element's name, input definitions and outcome scenarios, and exposes them to the
 * designer. GetRegistrationID picks the registration a run uses: a champion/challenger sample, the
 * designed id, or the TargetId input when runtime selection is on. InputData adds that TargetId
 * input so it can be mapped. Setting RegistrationId calls the RefreshRegistration hook that
 * subclasses override. The champion/challenger properties raise change events for the derived
 * InputData, OutcomeScenarios and ShowChallengerPercentage values. Subclasses can also use
 * ProcessChampionChallenger and IsCompatibleSwitch, and the step is named from the stored name
 * when added to a flow.
 */
using System;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Flow.Interface;
using TorveNor.Design.Flow.Mapping;
using System.Collections.Generic;
using System.Linq;
using TorveNor.Design.Flow.CoreSteps.StandardSteps;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Design.Flow.Mapping.InputImpl;
using TorveNor.Design.Properties;
using TorveNor.ServiceLayer.Services.ConfigurationStorage;
using TorveNor.Utilities.validation.Rules;

namespace TorveNor.Design.Flow.CoreSteps
{
    [ValidationRules]
    [Writable]
    public abstract class ElementRegistrationStepBase : BaseFlowAwareStep, IDataConsumer, IAddedToFlow
    {
        /// <summary>
        /// Set either through RegistrationId, which refreshes and notifies, or directly through
        /// SetRegistrationIdWithoutRefresh and the constructors that skip the refresh.
        /// </summary>
        private string registrationId;

        [WritableValue]
        private string name;

        [WritableValue]
        private DataDescription[] inputData;

        [WritableValue]
        private OutcomeScenarioData[] outcomeData;

        /// <summary>
        /// The element kind; it feeds the default names below, for example Flow gives "[Flow
        /// Unspecified]".
        /// </summary>
        protected abstract ElementType EditorRegistrationType { get; }

        /// <summary>
        /// Empty here; the RegistrationId setter calls it with createMappings false on every real
        /// change.
        /// </summary>
        internal virtual void RefreshRegistration(bool createMappings) { }

        protected ElementRegistrationStepBase () { }
        protected ElementRegistrationStepBase (string registrationId) : this(registrationId, false) { }
        /// <summary>
        /// Takes the registration's ComponentRegistrationId and goes through the refreshing setter.
        /// </summary>
        protected ElementRegistrationStepBase (ElementRegistration registration) : this(registration.ComponentRegistrationId) { }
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
        /// The doubled braces leave a literal {0} that AddedToFlow fills with String.Format: kind
        /// Flow and name "Billing" give "[Flow] Billing".
        /// </summary>
        protected virtual string FlowStepNameMask => $"[{EditorRegistrationType}] {{0}}";

        protected virtual string EditorShowPickerName => $"Pick or Create {EditorRegistrationType}";

        protected virtual string EditorShowDesignerName => $"Edit {EditorRegistrationType}";

        [WritableValue]
        protected bool allowRuntimeSelection = false;
        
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
        /// The champion/challenger check comes first, so in that mode runtime selection and
        /// TargetId are ignored.
        /// </summary>
        public string GetRegistrationID(StepStartData data)
        {
            // Champion/challenger: the sampling picks the challenger for about ChallengerPercentage
            // of the runs; with OutputBoth the champion always drives and the challenger runs beside it.
            if (PickType == ElementRegistrationPickType.ChampionChallenger)
            {
                // The challenger is used only when one is set and the behavior is not OutputBoth;
                // with an empty challenger id every run uses the champion.
                if (ChallengerBehavior != ChallengerBehavior.OutputBoth && !string.IsNullOrEmpty(ChallengerRegistrationId)
                    && new BoolSteps().SamplingRule(this.FlowStep?.Id ?? RegistrationId, ChallengerPercentage))
                    return ChallengerRegistrationId;
                return RegistrationId;
            }
            if (!allowRuntimeSelection)
                return RegistrationId;
            else
            {
                // A missing TargetId gives null, and so does a non-string value through the as
                // cast.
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
                // An equal value returns early with no refresh and no events; null and empty
                // string count as different.
                if (registrationId == value) return;
                registrationId = value;
                RefreshRegistration(false);
                OnPropertyChanged(nameof(RegistrationId));
                // Also notifies "RegistrationIdInfo" by its string name.
                OnPropertyChanged("RegistrationIdInfo");
            }
        }

        [PropertyHidden]
        public virtual DataDescription[] InputData
        {
            get
            {
                // Builds a new array on each read, with TargetId appended after the stored inputs
                // when runtime selection is on.
                List<DataDescription> data = new List<DataDescription>();
                if (inputData != null) data.AddRange(inputData);
                if (allowRuntimeSelection) data.Add(new DataDescription(new QuameVex(typeof(string)), TARGET_ID_CONSTANT, false));
                return data.ToArray();
            }
        }

        /// <summary>
        /// The stored inputs alone, without the TargetId entry; an empty array when none are
        /// stored.
        /// </summary>
        protected DataDescription[] GetRegistrationInputData()
        {
            return inputData ?? new DataDescription[0];
        }

        [PropertyHidden]
        public override OutcomeScenarioData[] OutcomeScenarios
        {
            get
            {
                // Null stored outcomes become an empty array before the ProcessOutcomeData
                // override sees them.
                return ProcessOutcomeData(outcomeData ?? new OutcomeScenarioData[0]);
            }
        }

        /// <summary>
        /// Inherit and override to change the outcomes read from the registered element.
        /// </summary>
        protected virtual OutcomeScenarioData[] ProcessOutcomeData(OutcomeScenarioData[] scenarios)
        {
            return scenarios;
        }

        #region Champion/Challenger

        public const string IS_CHALLENGER = "IsChallenger";

        [WritableValue]
        private ElementRegistrationPickType pickType;

        [WritableValue]
        private string challengerRegistrationId;

        [WritableValue]
        private ChallengerBehavior challengerBehavior;

        /// <summary>
        /// New steps start with a challenger share of 20.
        /// </summary>
        [WritableValue]
        private int challengerPercentage = 20;

        [PropertyClassification(1, "Selection Type", new[] { "Advanced" })]
        public virtual ElementRegistrationPickType PickType
        {
            get
            {
                return pickType;
            }
            set
            {
                // No equality check, so every set notifies the derived properties that depend on
                // the pick type.
                pickType = value;
                OnPropertyChanged(nameof(PickType));
                OnPropertyChanged(nameof(InputData));
                OnPropertyChanged(nameof(OutcomeScenarios));
                OnPropertyChanged(nameof(ShowChallengerPercentage));
            }
        }

        [PropertyHiddenByValue(nameof(PickType), ElementRegistrationPickType.ChampionChallenger, false)]
        [PropertyClassification(3, "Challenger", new[] { "Advanced" })]
        public virtual string ChallengerRegistrationId
        {
            get
            {
                return challengerRegistrationId;
            }
            set
            {
                if (challengerRegistrationId == value) return;
                challengerRegistrationId = value;
                OnPropertyChanged(nameof(ChallengerRegistrationId));
            }
        }

        [PropertyHiddenByValue(nameof(PickType), ElementRegistrationPickType.ChampionChallenger, false)]
        [PropertyClassification(4, "Challenger Type", new[] { "Advanced" })]
        public virtual ChallengerBehavior ChallengerBehavior
        {
            get
            {
                return challengerBehavior;
            }
            set
            {
                challengerBehavior = value;
                OnPropertyChanged(nameof(ChallengerBehavior));
                OnPropertyChanged(nameof(ShowChallengerPercentage));
                OnPropertyChanged(nameof(OutcomeScenarios));
            }
        }

        [PropertyHidden]
        public bool ShowChallengerPercentage
        {
            get
            {
                // True only in the case where GetRegistrationID samples: champion/challenger mode
                // without OutputBoth.
                return PickType == ElementRegistrationPickType.ChampionChallenger && ChallengerBehavior != ChallengerBehavior.OutputBoth;
            }
        }

        [PropertyHiddenByValue(nameof(ShowChallengerPercentage), true, false)]
        [PropertyClassification(5, "Challenger Percentage", new[] { "Advanced" })]
        public virtual int ChallengerPercentage
        {
            // A stored value outside 1 to 100 reads as 50, so the sampling always gets a valid share.
            get
            {
                // The getter also writes the 50 back to the field without a change event, so a
                // stored 0 or 150 becomes 50 once read.
                if (challengerPercentage < 1 || challengerPercentage > 100)
                    challengerPercentage = 50;
                return challengerPercentage;
            }
            set
            {
                // Any int is accepted here; the range is applied when the value is read.
                challengerPercentage = value;
                OnPropertyChanged(nameof(ChallengerPercentage));
            }
        }

        /// <summary>
        /// In champion/challenger mode every output gets a "_Challenger" twin, unless only the
        /// selected result is returned (A/B), and every path gets a bool IsChallenger. In other
        /// modes the scenarios are returned as they are.
        /// </summary>
        protected OutcomeScenarioData[] ProcessChampionChallenger(OutcomeScenarioData[] scenarios)
        {
            // Example: output "Score" with OutputBoth yields "Score", "Score_Challenger",
            // "IsChallenger"; with AB it yields "Score", "IsChallenger".
            if (PickType != ElementRegistrationPickType.ChampionChallenger)
                return scenarios;

            List<OutcomeScenarioData> newScenarios = new List<OutcomeScenarioData>();
            foreach (OutcomeScenarioData outcomeScenarioData in scenarios ?? new OutcomeScenarioData[0])
            {
                List<DataDescription> dataDescriptionList = new List<DataDescription>();
                foreach (DataDescription dataDescription in outcomeScenarioData.OutputData ?? new DataDescription[0])
                {
                    dataDescriptionList.Add(dataDescription);
                    if (ChallengerBehavior != ChallengerBehavior.AB)
                    {
                        dataDescriptionList.Add(new DataDescription(dataDescription.Type, dataDescription.Name + "_Challenger", dataDescription.IsList, dataDescription.CanBeNull, dataDescription.CanBeNull));
                    }
                }
                // IsChallenger is added once per scenario, even when the scenario has no outputs.
                dataDescriptionList.Add(new DataDescription(typeof(bool), IS_CHALLENGER));
                // Keeps the scenario's exit point name so existing paths still connect.
                newScenarios.Add(new OutcomeScenarioData(outcomeScenarioData.ExitPointName, dataDescriptionList.ToArray()));
            }
            return newScenarios.ToArray();
        }

        /// <summary>
        /// Whether the element picked at run time can stand in for the one picked in the designer:
        /// it must exist and offer every outcome path the designed element offers.
        /// </summary>
        protected bool IsCompatibleSwitch(string registrationId, string toRegistrationId)
        {
            // The same id, or no designed id, always counts as compatible.
            if (registrationId == toRegistrationId || string.IsNullOrEmpty(registrationId))
                return true;
            if (string.IsNullOrEmpty(toRegistrationId))
                return false;

            // Both registrations are read in the current user's context.
            ElementRegistration from = ConfigurationStorageService.GetInternal(UserContextHolder.GetCurrent(), registrationId, false);
            ElementRegistration to = ConfigurationStorageService.GetInternal(UserContextHolder.GetCurrent(), toRegistrationId, false);
            if (to == null)
                return false;
            // With no designed registration found there are no outcomes to match, so the switch is
            // accepted.
            if (from == null)
                return true;

            string[] toOutcomes = (to.OutcomeData ?? new OutcomeScenarioData[0]).Select(o => o.ExitPointName).ToArray();
            // Extra outcomes on the target are allowed: from {ok, fail} to {ok, fail, timeout}
            // gives true, to {ok} gives false.
            return (from.OutcomeData ?? new OutcomeScenarioData[0]).All(o => toOutcomes.Contains(o.ExitPointName));
        }

        /// <summary>
        /// A champion/challenger step needs its challenger picked.
        /// </summary>
        public virtual ValidationIssue[] GetValidationIssues()
        {
            List<ValidationIssue> issues = new List<ValidationIssue>();
            if (PickType == ElementRegistrationPickType.ChampionChallenger && string.IsNullOrEmpty(ChallengerRegistrationId))
            {
                // A warning, tied to the ChallengerRegistrationId property.
                issues.Add(new ValidationIssue(this, "No challenger selected.", "", BreakLevel.Warning, nameof(ChallengerRegistrationId)));
            }
            return issues.ToArray();
        }

        #endregion

        #region IAddedToFlow Members

        /// <summary>
        /// Requires FlowStep to be set; the step name comes from the stored element name or the
        /// unspecified label.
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
