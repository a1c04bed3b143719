/*
 * A form rule: its id, its inputs, its trigger names and a data refresh.
 */
namespace NorbeTix.UI.Forms
{
    public interface IFormRule
    {
        string RuleId { get; }
        FormCustomRuleInput[] RuleInputs { get; }
        string[] Triggers { get; }

        void UpdateFormRuleData();
    }
}
