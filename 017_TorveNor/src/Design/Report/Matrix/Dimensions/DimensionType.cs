/*
 * Kinds of matrix dimension, from grouping by value or by date to aging and label dimensions.
 */
namespace TorveNor.Design.Report.Matrix.Dimensions
{
    public enum DimensionType
    {
        ByValueDimension,
        ByDateDimension,
        CalculatedDimension,
        SummaryDimension,
        AllDimension,
        AgingDimension,
        LabelDimension
    };
}
