using NorbeTix.UI.Forms;

namespace NorbeTix.UI.Core.FormDesignerModel
{
    // this interface allows for filtering from the UI
    public interface IRuntimeValidationRulesProvider
    {
        /// <summary>
        /// Get-only, so the rule list is set by the implementer, not assigned by callers.
        /// </summary>
        string[] RunCustomRulesOnValueChange { get; }
    }
}
