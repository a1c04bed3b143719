/*
 * Supplies data descriptions and reports whether form inputs are included.
 */
using TorveNor.Design.Flow.Mapping;

namespace NorbeTix.UI.Forms
{
    public interface IFormComponentDataDescriptionsProvider
    {
        bool IncludeFormInputs();
        DataDescription[] GetDataDescriptions();
    }
}
