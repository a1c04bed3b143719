/*
 * Matrix sort: none, by count ascending or descending, or alphabetical.
 */
namespace TorveNor.Design.Report.Matrix
{
    public enum MatrixSortType
    {
        None,
        CountAsc,
        CountDesc,
        Alpha
    };
}
