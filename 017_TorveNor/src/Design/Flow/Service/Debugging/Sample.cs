/*
 * Turns the stored unit tests of a rule into serializable samples that carry a name, a creation
 * date and input data pairs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using TorveNor.ServiceLayer.Services.ContextData;

namespace TorveNor.Design.Flow.Service.Debugging
{
	[DataContract]
	public class Sample
	{
		[DataMember]
		public string Name { get; set; }

		[DataMember]
		public DateTime CreatedOnDate { get; set; }

		[DataMember]
		public DataPair[] Data { get; set; }
	}

	public static class SampleManager
	{
		public static IEnumerable<Sample> GetRuleSamples(string ruleId)
		{
			IEnumerable<UnitTest> unitTests = UnitTestHelper.GetRuleUnitTests(ruleId);
			// Select is deferred, so each unit test is turned into a Sample only when the result
			// is enumerated, and again on every enumeration.
			return unitTests.Select(ut => GetSampleFromRuleUnitTest(ut));
		}

		private static Sample GetSampleFromRuleUnitTest(UnitTest unittest)
		{
			Sample sample = new Sample();
			sample.Name = unittest.EntityName;
			sample.CreatedOnDate = unittest.CreatedOnDate;
			// Only the Inputs of the test's RuleUnitTestData extension are copied into the sample.
			sample.Data = unittest.GetExtensionData<RuleUnitTestData>().Inputs;

			return sample;
		}
	}
}
