namespace Welnotec.Components
{
    /// <summary>
    /// Where a combo box item takes its value from.
    /// </summary>
    public enum SilverComboInputDataType
    {
        TypedInText,
        CurrentFormData,
        FormInput
    }
}
