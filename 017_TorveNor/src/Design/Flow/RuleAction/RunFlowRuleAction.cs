/*
 * Rule action that starts another flow, identified by FlowId, with data taken from the running
 * rule. In the designer the flow is picked through the entity picker and Change, and its inputs
 * are mapped against the rule's data through FlowMappingWrapper. At run time RunAction evaluates
 * those mappings and fills in every other state value the mappings did not set. It then hands the
 * merged data to FlowEngine.Start. A RuleStep passed to the constructor is converted once by
 * Initialize, which copies its id, mappings and flow id.
 */
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Flow.CoreRuleSteps;
using TorveNor.Design.Flow.Mapping;
using TorveNor.Design.Flow.Service;
using TorveNor.Design.Flow.Service.Contexts;
using TorveNor.Design.Properties;
using TorveNor.Design.Properties.Attributes;
using TorveNor.Utilities;
using TorveNor.Utilities.Data;
using System.Linq;
using System;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.ServiceLayer.Services.ConfigurationStorage;
using TorveNor.ServiceLayer.Services.SearchFilters;
using TorveNor.ServiceLayer.Services.ContextData;
using TorveNor.Data.ORMapper;

namespace TorveNor.Design.Flow.RuleAction
{
    [Writable]
    public class RunFlowRuleAction : AbstractFlowStep, IRuleAction, IChangeEntityRuleAction, IChangeRuleAction, IContextEditorRuleAction, IEditRuleAction, IClientDataProviderAction, IRuleInitializableAction, IExportable, IElementLinkProvider
    {
        [WritableValue]
        string id;
        [WritableValue]
        RuleStep step;

        [WritableValue]
        string flowId;
        public string FlowId
        {
            get { return this.flowId; }
            set
            {
                if (this.flowId != value)
                {
                    this.flowId = value;
                }
            }
        }
		
        /// <summary>
        /// Loads the flow on every access, using the cache. It returns null rather than throwing
        /// when the id does not resolve, so callers check for null.
        /// </summary>
        public Flow Flow
        {
            get
            {
                return FlowEngine.LoadFlowByID(new FlowLoadParameters(flowId) { ReturnNewOnEmptyConfiguration = false, ThrowErrorIfNotFound = false, UseCached = true });
            }
        }

        public RunFlowRuleAction() { }
        /// <summary>
        /// Keeps the step only until Initialize copies its settings.
        /// </summary>
        public RunFlowRuleAction(RuleStep step)
        {
            this.step = step;
        }

        public RunFlowRuleAction(String flowId)
        {
            this.FlowId = flowId;
        }

        /// <summary>
        /// Generated on first read when no id was stored or copied from a step.
        /// </summary>
        public string Id
        {
            get
            {
                if (string.IsNullOrEmpty(this.id))
                {
                    this.id = Guid.NewGuid().ToString();
                }

                return this.id;
            }
        }


        public virtual string Title
        {
            get { return "Pick"; }
        }

        public string Category
        {
            get { return "Run Flow"; }
        }

        [Obsolete("We need implement AbstractFlowStep to get some functionality, but we don't need this property. You should not use it.", false)]
        protected override DataDescription[] FlowInputData { get => new DataDescription[] { }; set { } }

        public bool Applies(IRule rule)
        {
            return true;
        }

        public bool CanEdit()
        {
            return !string.IsNullOrEmpty(this.FlowId);
        }

        public IContextProvider GetContextProvider(IRule rule)
        {
            return new MappingConsumerContextProvider(new FlowMappingWrapper(this, this.Flow, rule));
        }

        public DataDescription[] GetDataDescriptionsForEditContext(IRule rule, string path)
        {
            DataDescription[] descriptions = rule.GetAllInputData() ?? new DataDescription[0];

            if (string.IsNullOrEmpty(path))
            { return descriptions; }

            return DataUtilities.GetDataDescriptions(descriptions, path) ?? new DataDescription[0];
        }

        public string GetName(IRule rule)
        {

            if (!string.IsNullOrEmpty(this.FlowId))
            {
                if (this.Flow != null)
                {
                    // A flow named "Notify" with inputs Customer and Order shows as "Notify
                    // [Customer, Order]".
                    string inputText = GetInputsText(Flow.InputData);
                    string inputs = !string.IsNullOrEmpty(inputText) ? " " + inputText : string.Empty;
                    return Flow.Name + inputs;
                }
                else
                    return $"[flow not found]";
            }
            else
                return "[pick flow]";
        }

        public override ValidationIssue[] GetValidationIssues()
        {
            ValidationIssue[] issues = new ValidationIssue[] { };
            if (FlowId == null)
            {
                return issues.Add(new ValidationIssue( "flow should be specified"));
            }
            return issues;
        }

        /// <summary>
        /// Runs the conversion only when a step is pending and the rule is a Rule; clearing step
        /// afterwards makes later calls do nothing. The flow id comes from the wrapped step, cast
        /// to RuleActionStep.
        /// </summary>
        public void Initialize(IRule rule)
        {
            if (step != null)
            {
                Rule ruleBase = rule as Rule;

                if (ruleBase != null)
                {
                    this.step.Rule = ruleBase;
                    this.id = this.step.Id;
                    this.InputMapping = this.step.InputMapping;
                    if (this.step.WrappedStep != null)
                    {
                        this.flowId = ((RuleActionStep)this.step.WrappedStep).FlowId;
                    }
                    this.step = null;
                }
            }
        }

        public void RunAction(IRule rule, string ruleTrackingId, FlowStateData data)
        {
            // A missing flow id only logs a warning, so the rule keeps running, while a flow id
            // that no longer resolves throws.
            if (String.IsNullOrEmpty(FlowId))
            {
                (new Log(this.GetType())).Warn("Flow is not picked");
                return;
            }

            if (Flow == null)
            {
                throw new LoggedException("Flow not found by Id: " + FlowId);
            }

            // Mapped values win over state values. Mappings giving Customer = X, with state
            // Customer = Y and Order = Z, start the flow with Customer = X and Order = Z.
            var results = MappingUtility.GetInputMappingValues(data, InputData, InputMapping, null);

            //only adding those values that weren't configured previously
            foreach (var item in data.ToDataPairs())
            {
                if (!results.ContainsKey(item.Name))
                {
                    results[item.Name] = item.OutputValue;
                }
            }
            if (String.IsNullOrEmpty(this.flowId) || Flow == null)
                throw new LoggedException("Flow not specified.");

            FlowEngine.Start(Flow, new FlowStateData(results));
        }



        /// <summary>
        /// Limits the picker to element registrations that are flows, with a filter that receives
        /// ruleId as its argument.
        /// </summary>
        public EntityPickerSettings GetEntityPickerSettings(string ruleId)
        {
            EntityPickerSettings settings = new EntityPickerSettings();
            settings.Types = new EntityTypeInfo[]
            {
                new EntityTypeInfo() { EntityTypeName = typeof(ElementRegistration).FullName }
            };
            settings.FilterNames = new string[] {
                EntitySearchFiltersRegistry.GetElementTypeFilterName(ElementType.Flow),
                EntityFilterNaming.ConcatArgument(typeof(LinkedRuleActionFlowBehaviorFilter).FullName, ruleId)
            };
            return settings;

        }

        /// <summary>
        /// Returns the full name of DefaultFlowBehavior; subclasses may override it.
        /// </summary>
        protected virtual string GetBehaviorTypeName()
        {
            return typeof(DefaultFlowBehavior).FullName;
        }

        /// <summary>
        /// The path argument of the interface carries the picked flow id here; the rule is not
        /// used.
        /// </summary>
        public void Change(IRule rule, string flowId)
        {
            FlowId = flowId;
        }

        public DataPair[] GetClientData(IRule rule)
        {
            return new DataPair[] { new DataPair("FlowId", this.FlowId) };
        }

        /// <summary>
        /// Exports the target flow's entities plus its registration, or nothing when the
        /// registration is not found.
        /// </summary>
        public IORMEntity[] GetExportEntities(IORMEntity[] entities)
        {
            var er = new ORM<ElementRegistration>().Fetch(FlowId);
            if (er != null)
            {
                return er.CreateObject<Flow>().GetExportEntities(entities).Add(er);
            }

            return new IORMEntity[0];
        }

        /// <summary>
        /// Builds "[A, B]" for inputs A and B, and returns an empty string when
        /// ArrayUtilities.IsNotEmpty rejects the array.
        /// </summary>
        public string GetInputsText(DataDescription[] inputData)
        {
            if (ArrayUtilities.IsNotEmpty(inputData))
            {
                string commaList = string.Join(", ", inputData.Select(input => input.Name));
                return "[" + commaList + "]";
            }

            return string.Empty;
        }

        protected override string GetParentFlowId()
        {
            return string.Empty;
        }

        /// <summary>
        /// Inputs of the target flow, or null when it cannot be loaded; RunAction uses them when
        /// evaluating the mappings.
        /// </summary>
        public override DataDescription[] InputData => this.Flow?.InputData;

        /// <summary>
        /// Reports one usage with the RuleActionToRunFlow role pointing at FlowId.
        /// </summary>
        public ElementUsageData[] GetElementUsages()
        {
            var usageRole = new ElementUsageData();
            usageRole.Role = ElementUsageRole.RuleActionToRunFlow;
            usageRole.ToEntityId = this.FlowId;

            return new[] { usageRole };
        }
    }


}
