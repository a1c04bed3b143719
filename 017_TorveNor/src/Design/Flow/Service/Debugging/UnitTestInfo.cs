/*
 * Carries the data for one unit test: its name, input pairs, result-evaluation rule id, input data
 * source, and flow data source id.
 */
using TorveNor;

using TorveNor.ServiceLayer.Services.ContextData;

namespace TorveNor.Design.Flow.Service.Debugging
{
    public class UnitTestInfo
    {
        public DataPair[] Inputs { get; set; }
        public string Name { get; set; }
        public string ResultEvalRuleId { get; set; }
        public InputDataSource InputDataSource { get; set; }
        public string FlowAsDataSourceId { get; set; }
    }
}
