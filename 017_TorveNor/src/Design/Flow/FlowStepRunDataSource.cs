/*
 * Registers FlowStepRunData as the source of the Flow Step Run Report, listed under
 * Infrastructure.
 */
using TorveNor.Design.Report.Service.ORMFilters;
using TorveNor.Design.Report;

namespace TorveNor.Design.Flow
{
	[AutoRegisterReportElement("Flow Step Run Report", new string[] { "Infrastructure" } )]
	public class FlowStepRunDataSource : BaseORMReportSource<FlowStepRunData>
	{
	}
}
