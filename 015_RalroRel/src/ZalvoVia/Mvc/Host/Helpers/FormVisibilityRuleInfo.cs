/*
 * Wraps a FormVisibilityRule for JSON output, copying its startup flag alongside the fields the
 * FormRuleInfo base constructor takes.
 */
namespace ZalvoVia.Mvc.Host.Helpers {


    using Silverlight.UI.Forms;
    using StringList = System.Collections.Generic.List<string>;
    using Newtonsoft.Json;

    /// <summary>
    /// Property names serialize in camelCase, so RunAtStartUp is written as runAtStartUp.
    /// </summary>
    [JsonObject( NamingStrategyType = typeof ( Newtonsoft.Json.Serialization.CamelCaseNamingStrategy ), ItemTypeNameHandling = TypeNameHandling.Objects )]
    public class FormVisibilityRuleInfo: FormRuleInfo {
        public FormVisibilityRuleInfo( FormVisibilityRule rule ) : base( rule ) {
            RunAtStartUp = rule.RunAtStartup;
        }

        public bool RunAtStartUp { get; set; }
    }
}
