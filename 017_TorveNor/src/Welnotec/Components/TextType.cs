namespace Welnotec.Components
{
    /// <summary>
    /// The kind of text a masked text box accepts; Custom checks it against a mask of its own.
    /// </summary>
    public enum TextType
    {
        Any,
        Number,
        Decimal,
        Currency,
        EmailAddress,
        PhoneNumber,
        SSN,
        Custom
    }
}
