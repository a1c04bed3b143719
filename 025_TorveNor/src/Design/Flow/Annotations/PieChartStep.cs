/*
 * Pie chart step that adds nothing of its own; all its settings, inputs and data pairs come from
 * BaseSliceChartStep.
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
	public class PieChartStep: BaseSliceChartStep
	{
	}
}
