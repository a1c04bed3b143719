/*
 * Six numeric element types for array editors, from byte to decimal.
 */
namespace TorveNor.Design.Properties.Attributes
{
    public enum NumericArrayEditorType
    {
        ByteArray,
        Int16Array,
        Int32Array,
        Int64Array,
        DoubleArray,
        DecimalArray
    }
}
