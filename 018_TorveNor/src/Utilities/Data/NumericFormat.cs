/*
 * Kinds of numeric display format, with explicit values from 0 to 5.
 */
namespace TorveNor.Utilities.Data
{
    public enum NumericFormat
    {
        General = 0,
        Number = 1,
        FixedPoint = 2,
        Currency = 3,
        Percent = 4,
        Other = 5
    }
}
