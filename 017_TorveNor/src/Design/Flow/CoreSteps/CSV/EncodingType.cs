/*
 * Text encoding for CSV data: ASCII or UTF8.
 */
namespace TorveNor.Design.Flow.CoreSteps.CSV
{
    public enum EncodingType
    {
        ASCII,
        UTF8
    }
}
