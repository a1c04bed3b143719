/*
 * Comparisons a numeric filter can apply, covering equality, ordering, emptiness checks and an
 * in-range test.
 */
namespace TorveNor.Design.Report.Service.FilterFactory
{
    public enum NumericMatchType
    {
        Equals,
        DoesNotEqual,
        GreaterThanOrEqualTo,
        LessThanOrEqualTo,
        GreaterThan,
        LessThan,
        IsNotEmpty,
        IsEmpty,
        InRange
    }
}
