/*
 * Three matrix dimension kinds: data selection, non-data selection and summary.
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
