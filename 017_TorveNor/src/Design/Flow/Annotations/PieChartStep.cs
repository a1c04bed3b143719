/*
 * A slice chart step that adds nothing to BaseSliceChartStep and keeps its defaults.
 */
using NorbeTix.UI.Utilities;
using TorveNor.ServiceLayer.Services.ContextData;
using TorveNor.Design.ConfigurationStorage.Attributes;

namespace TorveNor.Design.Flow.Annotations
{
    [Writable]
    public class PieChartStep : BaseSliceChartStep
    {
    }
}
