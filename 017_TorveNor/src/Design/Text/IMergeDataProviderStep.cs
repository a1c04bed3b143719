/*
 * A flow step that exposes DataDescription entries to use as merge data.
 */
using TorveNor.Design.Flow.Mapping;

namespace TorveNor.Design.Text
{
    public interface IMergeDataProviderStep
    {
        DataDescription[] GetMergeData();
    }
}
