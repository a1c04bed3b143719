namespace NorbeTix.UI.Forms
{
    /// <summary>
    /// What a custom form rule runs to validate the form: a rule or a flow.
    /// </summary>
    public enum FormValidationSource
    {
        Rule,
        Flow
    }
}
