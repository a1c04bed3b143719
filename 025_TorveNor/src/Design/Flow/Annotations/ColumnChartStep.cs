/*
 * Column chart step that reuses every slice chart setting and input from BaseSliceChartStep and
 * only changes its default step width to 50.
 */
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
	public class ColumnChartStep: BaseSliceChartStep
	{
		protected override int DefaultStepWidth
		{
			get
			{
				return 50;
			}
		}
	}
}
