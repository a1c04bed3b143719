/*
 * Builds a serializable snapshot of sample-data status for an open editing session, either for a
 * flow-style Rule or for a MatrixRule. Both factories look the session up, then fill the same
 * fields: names of missing input and sample data, default and current sample categories, whether a
 * sample set can be loaded, and the selected sample id. Missing input names are reported only when
 * the rule allows editing its input data; otherwise an empty array is sent.
 */
using TorveNor.Design.Flow.Service.Debugging.Samples;
using TorveNor.Design.Flow.Service.Edit;
using TorveNor.ServiceLayer.Services.ContextData;
using System.Linq;
using System.Runtime.Serialization;

namespace TorveNor.Design.Flow.Service
{
	[DataContract]
	public class SampleDisplayData
	{
		public static SampleDisplayData CreateForRule(string sessionId)
		{
			// The session info supplies both the rule and the session's selected sample id and
			// sample set id.
			BaseEditService<Rule, RuleStep>.FlowInfo flowInfo = BaseEditService<Rule, RuleStep>.GetFlowInfoFromSession(sessionId, true);
			Rule rule = flowInfo.flow;

			// Null-conditional access leaves DefaultSampleCategory or SampleCategory null when no
			// matching sample set provider is found.
			return new SampleDisplayData()
				{
					MissingInputData = rule.CanEditInputData ? SamplingDataHelper.GetMissingInputData(rule).Select(dd => dd.Name).ToArray() : new string[] { },
					MissingSampleData = SamplingDataHelper.GetMissingSampleData(rule).Select(dd => dd.Name).ToArray(),
					DefaultSampleCategory = rule.GetDefaultSampleSetProvider()?.Category,
					CanLoadSampleSet = rule.CanLoadSampleSet,
					SampleId = flowInfo.SampleId,
					SampleCategory = rule.GetSampleSetProvider(flowInfo.SampleSetId)?.Category
				};
		}

		public static SampleDisplayData CreateForMatrixRule(string sessionId)
		{
			MatrixRuleInfo matrixRuleInfo = MatrixRuleEditService.GetSessionInfo(sessionId, true);
			MatrixRule matrixRule = matrixRuleInfo.matrixRule;

			// Mirrors CreateForRule field for field, reading from the matrix rule session instead.
			return new SampleDisplayData()
			{
				MissingInputData = matrixRule.CanEditInputData ? SamplingDataHelper.GetMissingInputData(matrixRule).Select(dd => dd.Name).ToArray() : new string[] { },
				MissingSampleData = SamplingDataHelper.GetMissingSampleData(matrixRule).Select(dd => dd.Name).ToArray(),
				DefaultSampleCategory = matrixRule.GetDefaultSampleSetProvider()?.Category,
				CanLoadSampleSet = matrixRule.CanLoadSampleSet,
				SampleId = matrixRuleInfo.SampleId,
				SampleCategory = matrixRule.GetSampleSetProvider(matrixRuleInfo.SampleSetId)?.Category
			};
		}

		[DataMember]
		public string[] MissingInputData { get; set; }
		[DataMember]
		public string[] MissingSampleData { get; set; }
		[DataMember]
		public SampleCategory DefaultSampleCategory { get; set; }
		[DataMember]
		public bool CanLoadSampleSet { get; set; }
		[DataMember]
		public string SampleId { get; set; }
		[DataMember]
		public SampleCategory SampleCategory { get; set; }
	}
}
