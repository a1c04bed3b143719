/*
 * Matrix dimension kinds, implicitly numbered 0 to 2 in declared order.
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
