/*
 * Element type for an array editor, from ByteArray (0) to DecimalArray (5).
 */
namespace TorveNor.Design.Properties.Attributes {
    public enum NumericArrayEditorType : int {
        ByteArray = 0,
        Int16Array = 1,
        Int32Array = 2,
        Int64Array = 3,
        DoubleArray = 4,
        DecimalArray = 5,
    }
}
