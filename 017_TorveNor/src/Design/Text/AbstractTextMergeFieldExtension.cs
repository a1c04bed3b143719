/*
 * Base for merge field extensions whose result is text built from the merge data pairs.
 */
using TorveNor.ServiceLayer.Services.ContextData;

namespace TorveNor.Design.Text
{
    public abstract class AbstractTextMergeFieldExtension : AbstractMergeFieldExtension
    {
        public abstract string GetMergeText(DataPair[] data);
    }
}
