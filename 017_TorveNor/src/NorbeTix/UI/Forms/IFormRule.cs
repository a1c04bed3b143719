/*
 * Form rule contract that adds a RuleId and its inputs to IBaseRuleInfo's Id and triggers;
 * UpdateFormRuleData, its only method, is also tagged ClientOption.
 */
using TorveNor.Design.Properties;
using TorveNor.Design.Form;
using TorveNor.Utilities.Data;
using TorveNor.Utilities.Data.DataSet;
using Welnotec.Components;

namespace NorbeTix.UI.Forms
{
    [ClientOptionProvider]
    public interface IFormRule : IBaseRuleInfo
    {
        [ClientOption]
        string RuleId { get; }
        [ClientOption]
        FormCustomRuleInput[] RuleInputs { get; }
        [ClientOption]
        void UpdateFormRuleData();
    }
}
