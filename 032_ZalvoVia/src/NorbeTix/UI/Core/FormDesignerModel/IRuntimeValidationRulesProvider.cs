namespace NorbeTix.UI.Core.FormDesignerModel
{
    /// <summary>
    /// This interface is what you can implement if you need your control to run condition
    /// </summary>
    public interface IRuntimeValidationRulesProvider
    {
        /// <summary>
        /// Custom rules to run when this control's value changes.
        /// </summary>
        string[] RunCustomRulesOnValueChange { get; }
    }
}
