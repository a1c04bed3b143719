/*
 * A slice chart step that adds a persisted RingWidth, defaulting to 50, and passes it along with
 * the chart's extra data.
 */
using NorbeTix.UI.Utilities;
using TorveNor.ServiceLayer.Services.ContextData;
using System.Linq;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.ServiceLayer.Actions;
using TorveNor.Design.Flow.Mapping;

namespace TorveNor.Design.Flow.Annotations
{
    [Writable]
    public class RingChartStep : BaseSliceChartStep
    {
        [WritableValue]
        private int ringWidth = 50;

        public int RingWidth
        {
            get { return ringWidth; }
            set { ChangeProperty(ref ringWidth, value); }
        }

        /// <summary>
        /// Appends the current ring width after the base pairs, under the key RingWidth.
        /// </summary>
        public override DataPair[] GetAdditionalData()
        {
            return base.GetAdditionalData().Concat(new DataPair[]
            {
                new DataPair("RingWidth", ringWidth),
            }).ToArray();
        }
    }
}
