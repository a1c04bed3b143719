/*
 * Slice chart kinds: a percentage, two values, three values, or many values.
 */
namespace TorveNor.Design.Flow.Annotations
{
    public enum SliceChartType
    {
        Percentage,
        TwoValues,
        ThreeValues,
        MultipleValues,
    }
}
