/*
 * Comparisons a date-time filter can apply, with equality, emptiness checks and strict or
 * inclusive bounds.
 */
namespace TorveNor.Design.Report.Service.FilterFactory
{
    public enum DateTimeMatchType
    {
        Equals,
        DoesNotEqual,
        IsNotEmpty,
        IsEmpty,
        GreaterThanOrEqualTo,
        LessThanOrEqualTo,
        GreaterThan,
        LessThan
    }
}
