/*
 * Names the element type of a numeric array editor, from byte through decimal.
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
        DecimalArray,
    }
}
