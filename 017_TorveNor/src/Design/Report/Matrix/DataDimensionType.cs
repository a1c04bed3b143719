/*
 * Kinds of matrix dimension: data selection, non-data selection or summary.
 */
namespace TorveNor.Design.Report.Matrix
{
    public enum DataDimensionType
    {
        DataSelection,
        NonDataSelection,
        Summary
    }
}
