namespace TorveNor.Design.Page.Filters
{
    /// <summary>
    /// The value of a numeric data filter: one number (NumericField), a from/to pair
    /// (NumericFields) or an allowed range (NumericRange), each with the kind of match it makes.
    /// </summary>
    public interface INumericDataFilterValue : IDataFilterValue
    {
        NumericRangeType MatchType { get; }
    }
}
