namespace NorbeTix.UI.Forms
{
    /// <summary>
    /// Contains rule ID to process and extracted rule inputs mapped to current values; the Id
    /// and Triggers come from IBaseRuleInfo.
    /// </summary>
    public interface IFormRule : IBaseRuleInfo
    {
        /// <summary>
        /// Rule ID to process
        /// </summary>
        string RuleId { get; }
        
        /// <summary>
        /// Rule inputs and their current values
        /// </summary>
        FormCustomRuleInput[] RuleInputs { get; }

        /// <summary>
        /// Refreshes the rule inputs from the current form values.
        /// </summary>
        void UpdateFormRuleData();
    }
}
