/*
 * Copies one custom rule input's names, input type and value-change flag into a standalone object
 * that Json.NET serializes with camelCase property names.
 */
namespace ZalvoVia.Mvc.Host.Helpers {


    using Newtonsoft.Json;
    using Silverlight.UI.Forms;

    [JsonObject( NamingStrategyType = typeof ( Newtonsoft.Json.Serialization.CamelCaseNamingStrategy ), ItemTypeNameHandling = TypeNameHandling.Objects )]
    public class RuleInputInfo {

        /// <summary>
        /// Two values change name on the way: FormInputName lands in FormInputDataName and IName in
        /// Name, so the output carries formInputDataName and name.
        /// </summary>
        public RuleInputInfo(FormCustomRuleInput customRuleInput) {
            FormDataName = customRuleInput.FormDataName;
            FormInputDataName = customRuleInput.FormInputName;
            InputType = customRuleInput.InputType;
            Name = customRuleInput.IName;
            RunOnValueChanged = customRuleInput.RunOnValueChanged;
        }

        public string FormDataName { get; set;  }
        public string Name { get; set; }
        public bool RunOnValueChanged { get; set; }
        public FormCustomRuleInputType InputType { get; set; }
        public string FormInputDataName { get; set; }
    }
}
