/*
 * Handling of summarized data: exclude it or put it in an other category.
 */
namespace TorveNor.Design.Report.Matrix.Dimensions
{
    public enum SummarizedDataOtherHandling
    {
        Exclude,
        OtherCategory
    }
}
