/*
 * Numeric types a digits editor can target: signed, unsigned, floating-point and decimal.
 */
namespace TorveNor.Design.Properties;

public enum NumericEditorType
{
    Byte,
    SByte,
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
