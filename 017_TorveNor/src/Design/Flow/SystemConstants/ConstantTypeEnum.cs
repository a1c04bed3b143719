namespace TorveNor.Design.Flow.SystemConstants
{
    /// <summary>
    /// The kind of value a flow constant holds. Plain, masked and rich text are all read as
    /// strings.
    /// </summary>
    public enum ConstantTypeEnum
    {
        stringValue,
        boolValue,
        intValue,
        decimalValue,
        maskedString,
        richStringValue
    }
}
