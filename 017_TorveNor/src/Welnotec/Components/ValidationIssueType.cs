namespace Welnotec.Components
{
    /// <summary>
    /// The kind of validation issues a validation display shows.
    /// </summary>
    public enum ValidationIssueType
    {
        Error,
        Warning
    }
}
