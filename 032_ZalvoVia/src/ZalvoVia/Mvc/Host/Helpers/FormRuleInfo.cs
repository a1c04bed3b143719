/*
 * Builds camel-cased, JSON-ready descriptions of form rules from their design-time definitions.
 * FormRuleInfoFactory picks the info class from the rule's type, and each constructor copies
 * fields from the rule. The base class copies the id, rule id, triggers and inputs that every kind
 * shares. Null input and output lists become empty arrays, so those members serialize as arrays
 * rather than nulls.
 */
using NorbeTix.UI.Forms;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;
using System.Linq;

namespace ZalvoVia.Mvc.Host.Helpers {
    /// <summary>
    /// Json.NET writes the members with camelCase names and adds type names for object-valued items
    /// within them.
    /// </summary>
    [JsonObject(NamingStrategyType = typeof(CamelCaseNamingStrategy), ItemTypeNameHandling = TypeNameHandling.Objects)]
    public class FormRuleInfo : IFormRuleInfo {
        /// <summary>
        /// A null rule throws NullReferenceException at rule.Id.
        /// </summary>
        public FormRuleInfo(IFormRule rule) {
            this.Id = rule.Id;
            this.RuleId = rule.RuleId;
            this.Triggers = rule.Triggers;
            // Null RuleInputs gives an empty array; the trailing ?? catches the null the
            // conditional yields.
            this.Inputs = (rule.RuleInputs != null ? rule.RuleInputs.Select(input => new RuleInputInfo(input)).ToArray() : null) ?? new RuleInputInfo[0];
        }

        public string Id { get; set; }

        public string RuleId { get; set; }

        public string[] Triggers { get; set; }

        public RuleInputInfo[] Inputs { get; set; }
    }

    [JsonObject(NamingStrategyType = typeof(CamelCaseNamingStrategy), ItemTypeNameHandling = TypeNameHandling.Objects)]
    public class FormDataFlowInfo : FormRuleInfo {
        public DataFlowOutputInfo[] FlowOutputs { get; set; }

        public string[] CustomTriggers { get; set; }

        public bool AutoRun { get; set; }

        public double Interval { get; set; }

        public bool ShowLoadingIndicator { get; set; }

        public FormDataFlowInfo(FormDataFlow rule)
            : base(rule) {
            this.FlowOutputs = (rule.FlowOutputs != null ? rule.FlowOutputs.Select(s => new DataFlowOutputInfo(s)).ToArray() : null) ?? new DataFlowOutputInfo[0];
            this.CustomTriggers = rule.CustomTriggers;
            this.RunAtStartUp = rule.RunAtStartup;
            this.AutoRun = rule.AutoRun;
            // The auto-run interval is in milliseconds with a floor of 1000: an AutoRunTime of 250
            // ms gives 1000, and 2.5 s gives 2500.
            this.Interval = rule.AutoRunTime.TotalMilliseconds < 1000 ? 1000 : rule.AutoRunTime.TotalMilliseconds;
            // The loading indicator is on only for blocking flows that also ask for it.
            this.ShowLoadingIndicator = rule.IsBlocking && rule.ShowLoadingIndicator;
        }

        public bool RunAtStartUp { get; set; }
    }

    [JsonObject(NamingStrategyType = typeof(CamelCaseNamingStrategy), ItemTypeNameHandling = TypeNameHandling.Objects)]
    public class DataFlowOutputInfo {
        public DataFlowOutputInfo(FormDataFlowOutput output) {
            this.Ignore = output.Ignore;
            this.FormDataName = output.FormDataName;
            this.OutputName = output.OutputName;
        }

        public bool Ignore { get; set; }

        public string FormDataName { get; set; }

        public string OutputName { get; set; }
    }

    [JsonObject(NamingStrategyType = typeof(CamelCaseNamingStrategy), ItemTypeNameHandling = TypeNameHandling.Objects)]
    public class FormCustomRuleInfo : FormRuleInfo {
        public string[] CustomTriggers { get; set; }

        public FormCustomRuleInfo(FormCustomRule rule)
            : base(rule) {
            // CustomTriggers and ProcessForOutcomes are copied as given, so a null stays null,
            // unlike Inputs.
            this.CustomTriggers = rule.CustomTriggers;
            this.ProcessOnFormShow = rule.ProcessOnFormShow;
            this.ProcessOnAllOutcomes = rule.ProcessOnAllOutcomes;
            this.ProcessForOutcomes = rule.ProcessForOutcomes;
        }

        public bool ProcessOnFormShow { get; set; }

        public bool ProcessOnAllOutcomes { get; set; }

        public string[] ProcessForOutcomes { get; set; }
    }

    [JsonObject(NamingStrategyType = typeof(CamelCaseNamingStrategy), ItemTypeNameHandling = TypeNameHandling.Objects)]
    public class FormVisibilityRuleInfo : FormRuleInfo {
        public FormVisibilityRuleInfo(FormVisibilityRule rule) : base(rule) {
            this.RunAtStartUp = rule.RunAtStartup;
        }

        public bool RunAtStartUp { get; set; }
    }

    [JsonObject(NamingStrategyType = typeof(CamelCaseNamingStrategy), ItemTypeNameHandling = TypeNameHandling.Objects)]
    public class RuleInputInfo {
        /// <summary>
        /// Two fields are renamed here: FormInputName becomes FormInputDataName and IName becomes
        /// Name.
        /// </summary>
        public RuleInputInfo(FormCustomRuleInput customRuleInput) {
            this.FormDataName = customRuleInput.FormDataName;
            this.FormInputDataName = customRuleInput.FormInputName;
            this.InputType = customRuleInput.InputType;
            this.Name = customRuleInput.IName;
            this.RunOnValueChanged = customRuleInput.RunOnValueChanged;
        }

        public string FormDataName { get; set; }

        public string Name { get; set; }

        public bool RunOnValueChanged { get; set; }

        public FormCustomRuleInputType InputType { get; set; }

        public string FormInputDataName { get; set; }
    }

    public static class FormRuleInfoFactory {
        /// <summary>
        /// FormDataFlow is tested first, so a data flow that also derives from another listed rule
        /// type still gets the data flow info; unknown types fall back to the base info with only
        /// the shared fields.
        /// </summary>
        public static IFormRuleInfo GetRuleInfo(IFormRule rule) {
            if (rule is FormDataFlow) {
                return new FormDataFlowInfo((FormDataFlow)rule);
            }
            else if (rule is FormCustomRule) {
                return new FormCustomRuleInfo((FormCustomRule)rule);
            }
            else if (rule is FormVisibilityRule) {
                return new FormVisibilityRuleInfo((FormVisibilityRule)rule);
            }
            else {
                return new FormRuleInfo(rule);
            }
        }
    }
}
