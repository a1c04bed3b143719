/*
 * Enumerates six numeric display formats, implicitly numbered from General (0) to Other (5).
 */
namespace TorveNor.Utilities.Data
{
    public enum NumericFormat
    {
        General,
        Number,
        FixedPoint,
        Currency,
        Percent,
        Other

    }
}
