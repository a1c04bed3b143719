/*
 * Supplies an array of Flow.Mapping DataDescription items as merge data.
 */
namespace TorveNor.Design.Text
{
    public interface IMergeDataProviderStep
    {
        Flow.Mapping.DataDescription[] GetMergeData();
    }
}
