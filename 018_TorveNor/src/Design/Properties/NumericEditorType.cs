/*
 * Ten numeric kinds: Byte, signed and unsigned 16-, 32- and 64-bit integers, Double, Single and
 * Decimal.
 */
namespace TorveNor.Design.Properties
{
    /// <summary>
    /// Enumeration of NumericEditorType
    /// </summary>
    public enum NumericEditorType
    {
        Byte,
        Int16,
        UInt16,
        Int32,
        UInt32,
        Int64,
        UInt64,
        Double,
        Single,
        Decimal
    }
}
