/*
 * Semicircle chart step built on BaseBarStep rather than on the slice chart base. It adds a ring
 * width, which defaults to 50, and a default step height of 100.
 */
using NorbeTix.UI.Utilities;
using TorveNor;
using TorveNor.Data.ORMapper;
using TorveNor.Design.Flow.CoreSteps.Branch;
using TorveNor.Design.Flow.Mapping;
using TorveNor.Design.Properties;
using TorveNor.ServiceLayer.Utilities;
using System.Linq;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.ServiceLayer.Services.ContextData;

namespace TorveNor.Design.Flow.Annotations
{
	[Writable]
	public class SemiCircleChartStep: BaseBarStep
	{
		[WritableValue]
		private int ringWidth = 50;

		public int RingWidth
		{
			get
			{
				return this.ringWidth;
			}
			set
			{
				this.ChangeProperty(ref ringWidth, value, "RingWidth");
			}
		}

		/// <summary>
		/// The ring width goes out through GetDisplayData, appended after the base pairs for the
		/// given start data, not through GetAdditionalData as in the ring chart step.
		/// </summary>
		public override DataPair[] GetDisplayData(StepStartData data)
		{
			return base.GetDisplayData(data).Concat(new DataPair[] {
				new DataPair("RingWidth", this.ringWidth)
			}).ToArray();
		}

		protected override int DefaultStepHeight
		{
			get
			{
				return 100;
			}
		}
	}
}
