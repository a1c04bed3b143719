/*
 * A slice chart step that keeps all of BaseSliceChartStep's behaviour and only sets its own
 * default step width of 50.
 */
using NorbeTix.UI.Utilities;
using TorveNor.ServiceLayer.Services.ContextData;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.ServiceLayer.Actions;
using TorveNor.Design.Flow.Mapping;

namespace TorveNor.Design.Flow.Annotations
{
    [Writable]
    public class ColumnChartStep : BaseSliceChartStep
    {
        protected override int DefaultStepWidth => 50;
    }
}
