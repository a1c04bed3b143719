/*
 * Builds camelCase JSON view models of form rules for the client. FormRuleInfo copies a rule's id,
 * rule id and triggers, and wraps each rule input in a RuleInputInfo. The data-flow, custom and
 * visibility subclasses add their own settings on top. Input and output collections that are null
 * on the source rule become empty arrays, so serialized clients always receive arrays.
 */
using System.Linq;
using NorbeTix.UI.Forms;
using Newtonsoft.Json;

namespace TorveNor.Design.Form.ComponentData.FormRules
{
    /// <summary>
    /// Json.NET writes these properties in camelCase and emits type names for object items.
    /// </summary>
    [JsonObject(ItemTypeNameHandling = TypeNameHandling.Objects,NamingStrategyType = typeof(Newtonsoft.Json.Serialization.CamelCaseNamingStrategy))]
    public class FormRuleInfo : IFormRuleInfo
    {
        public FormRuleInfo(IFormRule rule)
        {
            Id = rule.Id;
            RuleId = rule.RuleId;
            Triggers = rule.Triggers;
            // The null-conditional operator makes the whole chain null when the rule has no
            // inputs. The check below then swaps in an empty array.
            RuleInputs =
                rule.RuleInputs?.Select(input => new RuleInputInfo(input)).ToArray();
            if (RuleInputs == null)
            {
                RuleInputs = new RuleInputInfo[] {};
            }
        }

        public string Id { get; set; }
        public string RuleId { get; set; }
        public string[] Triggers { get; set; }
        /// <summary>
        /// Inputs is not set by the constructor, so it stays null unless assigned elsewhere.
        /// </summary>
        public RuleInputInfo[] Inputs { get; set; }
        public RuleInputInfo[] RuleInputs { get; set; }
    }

    [JsonObject(ItemTypeNameHandling = TypeNameHandling.Objects,NamingStrategyType = typeof(Newtonsoft.Json.Serialization.CamelCaseNamingStrategy))]
    public class FormDataFlowInfo : FormRuleInfo
    {
        public DataFlowOutputInfo[] FlowOutputs { get; set; }
        public string[] CustomTriggers { get; set; }
        public bool AutoRun { get; set; }
        /// <summary>
        /// Interval is not set by the constructor, so it keeps 0.
        /// </summary>
        public double Interval { get; set; }
        public bool ShowLoadingIndicator { get; set; }

        public System.TimeSpan AutoRunTime { get; set; }
        
        public FormDataFlowInfo(FormDataFlow rule) : base(rule)
        {
            // As with RuleInputs, a null FlowOutputs short-circuits to null instead of throwing,
            // and is then replaced with an empty array.
            FlowOutputs =
                rule.FlowOutputs
                    ?.Select(s => new DataFlowOutputInfo(s))
                .ToArray();
            if (FlowOutputs == null)
            {
                FlowOutputs = new DataFlowOutputInfo[] {};
            }
            CustomTriggers = rule.CustomTriggers;
            // Fills the RunAtStartUp property declared after this constructor, from the rule's
            // RunAtStartup.
            RunAtStartUp = rule.RunAtStartup;
            AutoRun = rule.AutoRun;
            AutoRunTime = rule.AutoRunTime;
            // The indicator is shown only for blocking rules. A non-blocking rule with
            // ShowLoadingIndicator set still gives false.
            ShowLoadingIndicator = rule.IsBlocking && rule.ShowLoadingIndicator;
        }

        public bool RunAtStartUp { get; set; }
    }

    [JsonObject(ItemTypeNameHandling = TypeNameHandling.Objects,NamingStrategyType = typeof(Newtonsoft.Json.Serialization.CamelCaseNamingStrategy))]
    public class DataFlowOutputInfo
    {
        public DataFlowOutputInfo(FormDataFlowOutput output)
        {
            Ignore = output.Ignore;
            FormDataName = output.FormDataName;
            OutputName = output.OutputName;
        }

        public bool Ignore { get; set; }
        public string FormDataName { get; set; }
        public string OutputName { get; set; }
    }

    [JsonObject(ItemTypeNameHandling = TypeNameHandling.Objects, NamingStrategyType = typeof(Newtonsoft.Json.Serialization.CamelCaseNamingStrategy))]
    public class FormCustomRuleInfo : FormRuleInfo
    {
        /// <summary>
        /// This class has its own CustomTriggers, separate from the one on FormDataFlowInfo.
        /// </summary>
        public string[] CustomTriggers { get; set; }
        public FormCustomRuleInfo(FormCustomRule rule) : base(rule)
        {
            CustomTriggers = rule.CustomTriggers;
            ProcessOnFormShow = rule.ProcessOnFormShow;
            ProcessOnAllOutcomes = rule.ProcessOnAllOutcomes;
            ProcessForOutcomes = rule.ProcessForOutcomes;

        }

        public bool ProcessOnFormShow { get; set; }
        public bool ProcessOnAllOutcomes { get; set; }
        public string[] ProcessForOutcomes { get; set; }
    }

    [JsonObject(ItemTypeNameHandling = TypeNameHandling.Objects, NamingStrategyType = typeof(Newtonsoft.Json.Serialization.CamelCaseNamingStrategy))]
    public class FormVisibilityRuleInfo : FormRuleInfo
    {
        public FormVisibilityRuleInfo(FormVisibilityRule rule) : base(rule)
        {
            RunAtStartUp = rule.RunAtStartup;
        }

        public bool RunAtStartUp { get; set; }
    }

    [JsonObject(ItemTypeNameHandling = TypeNameHandling.Objects,NamingStrategyType = typeof(Newtonsoft.Json.Serialization.CamelCaseNamingStrategy))]
    public class RuleInputInfo
    {
        /// <summary>
        /// FormInputDataName is copied from FormInputName, and Name from IName.
        /// </summary>
        public RuleInputInfo(FormCustomRuleInput customRuleInput)
        {
            FormDataName = customRuleInput.FormDataName;
            FormInputDataName = customRuleInput.FormInputName;
            InputType = customRuleInput.InputType;
            Name = customRuleInput.IName;
            RunOnValueChanged = customRuleInput.RunOnValueChanged;
        }

        public string FormDataName { get; set; }
        public string Name { get; set; }
        public bool RunOnValueChanged { get; set; }
        public FormCustomRuleInputType InputType { get; set; }
        public string FormInputDataName { get; set; }
    }
}
