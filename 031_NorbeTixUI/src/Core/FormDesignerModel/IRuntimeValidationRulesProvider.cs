/*
 * Lists the custom rules to run whenever a value changes.
 */
namespace NorbeTix.UI.Core.FormDesignerModel
{
    public interface IRuntimeValidationRulesProvider
    {
        string[] RunCustomRulesOnValueChange { get; }
    }
}
