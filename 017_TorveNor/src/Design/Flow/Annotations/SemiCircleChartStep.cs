/*
 * A chart step built on BaseBarStep that adds a persisted RingWidth (default 50) and sets a
 * default step height of 100.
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
    public class SemiCircleChartStep : BaseBarStep
    {
        [WritableValue]
        private int ringWidth = 50;

        public int RingWidth
        {
            get { return ringWidth; }
            set { ChangeProperty(ref ringWidth, value); }
        }

        /// <summary>
        /// Unlike RingChartStep, this class places the ring width in the display data built from
        /// the start data, appended after the base pairs.
        /// </summary>
        public override DataPair[] GetDisplayData(StepStartData data)
        {
            return base.GetDisplayData(data).Concat(new DataPair[]
            {
                new DataPair("RingWidth", ringWidth),
            }).ToArray();
        }


        protected override int DefaultStepHeight => 100;
    }
}
