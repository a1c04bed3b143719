/*
 * Text comparisons for a string filter: equality, containment, prefix and suffix tests, each with
 * a negated form, plus emptiness checks.
 */
namespace TorveNor.Design.Report.Service.FilterFactory
{
    public enum StringMatchType
    {
        Equals,
        DoesNotEqual,
        Contains,
        IsNotEmpty,
        IsEmpty,
        StartsWith,
        EndsWith,
        DoesNotContain,
        DoesNotEndWith,
        DoesNotStartWith
    }
}
