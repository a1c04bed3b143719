/*
 * Builds a JSON-ready snapshot of a FormCustomRule, adding its custom triggers and
 * outcome-processing settings to the fields the FormRuleInfo base constructor takes from the rule.
 */
namespace ZalvoVia.Mvc.Host.Helpers {


    using Silverlight.UI.Forms;
    using StringList = System.Collections.Generic.List<string>;
    using Newtonsoft.Json;

    [JsonObject( NamingStrategyType = typeof ( Newtonsoft.Json.Serialization.CamelCaseNamingStrategy ), ItemTypeNameHandling = TypeNameHandling.Objects )]
    public class FormCustomRuleInfo: FormRuleInfo {

        public string[] CustomTriggers { get; set;  }

        /// <summary>
        /// The base constructor runs first; the arrays here are assigned by reference, so this
        /// object shares them with the rule rather than holding its own copies.
        /// </summary>
        public FormCustomRuleInfo(FormCustomRule rule) : base(rule) {
            CustomTriggers = rule.CustomTriggers;
            ProcessOnFormShow = rule.ProcessOnFormShow;
            ProcessOnAllOutcomes = rule.ProcessOnAllOutcomes;
            ProcessForOutcomes = rule.ProcessForOutcomes;
        }

        public bool ProcessOnFormShow { get; set; }
        public bool ProcessOnAllOutcomes { get; set; }
        public string [] ProcessForOutcomes { get; set; }
    }
}
