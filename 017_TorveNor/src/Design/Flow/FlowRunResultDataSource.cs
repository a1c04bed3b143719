/*
 * Exposes the flow engine's recent run results as a report data source, with each report read
 * taking an array snapshot and related objects left unflattened.
 */
using System.Linq;
using TorveNor.Design.Report;
using TorveNor.Design.Flow;
using TorveNor.Utilities;
using TorveNor.Design.Flow.Mapping;

namespace TorveNor.Design.Flow
{
	[AutoRegisterReportElement("Flow Run Result", "Infrastructure")]
	public class FlowRunResultDataSource : ObjectCustomDataSource<FlowRunResult>
	{
		public override object[] GetObjectsForReport()
		{
			var results = FlowEngine.RecentResults.ToArray();
			return results;
		}

		public override bool FlattenRelatedObjects
		{
			get
			{
				return false;
			}
		}
	}
}
