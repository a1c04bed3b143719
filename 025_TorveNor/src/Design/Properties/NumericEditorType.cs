/*
 * Numeric type a numeric editor works with: signed and unsigned integers, Double, Single and
 * Decimal.
 */
namespace TorveNor.Design.Properties {
    public enum NumericEditorType : int {
        Byte = 0,
        Int16 = 1,
        UInt16 = 2,
        Int32 = 3,
        UInt32 = 4,
        Int64 = 5,
        UInt64 = 6,
        Double = 7,
        Single = 8,
        Decimal = 9,
    }
}
