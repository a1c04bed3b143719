/*
 * Ring chart step made of the slice chart settings plus a ring width. The ring width defaults to
 * 50 and is appended as a RingWidth pair after the base class's additional data.
 */
using System.Linq;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Design.Flow.CoreSteps.Branch;
using TorveNor.Design.Properties;
using TorveNor.Design.Flow.Mapping;
using TorveNor.ServiceLayer.Services.ContextData;
using NorbeTix.UI.Utilities;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor;
using TorveNor.Data.ORMapper;

namespace TorveNor.Design.Flow.Annotations
{
	[Writable]
	public class RingChartStep: BaseSliceChartStep
	{		
		[WritableValue]
		private int ringWidth = 50;
		
		public int RingWidth
		{
			get
			{
				return ringWidth;
			}
			set
			{
				this.ChangeProperty(ref ringWidth, value, nameof(this.RingWidth));
			}
		}

        public override DataPair[] GetAdditionalData()
        {
			return base.GetAdditionalData().Concat(new DataPair[] {				
				new DataPair("RingWidth", this.ringWidth),
			}).ToArray();
		}
    }
}
