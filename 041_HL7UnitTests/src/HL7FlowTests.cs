/*
 * Runs a stored flow on an inline ADT^A01 message carrying two IN1 segments, then checks the
 * tokens the unit test controller holds afterwards to confirm both insurance segments reached the
 * flow and the second kept its own plan text.
 */
using System;
using TorveNor.Utilities.FrameworkUnitTests;
using TorveNor.Design.Flow;
using TorveNor.Design.Flow.Mapping;
using TorveNor.ServiceLayer.Services.ContextData;

namespace HL7UnitTests
{
    public class HL7FlowTests : IUnitTest
    {
        private const string flowId = "89129c93-a197-11e4-8a6b-005056c00008";

        public void TestUpgradeOfInsuranceGroup()
        {
            string strADT = @"MSH|^~\&|||||20150504111952965||ADT^A01|02c52bc3-f271-11e4-939f-e7937ca93147||2.7|||||||||||||
IN1|1|Plan 1|||||||||||||||||||||||||||||||||||||||||||||||||||||
IN1|2|Plan 2|||||||||||||||||||||||||||||||||||||||||||||||||||||";

            // The message text goes in under the name ADT_MSG; token names 1 and 2 checked below
            // match the IN1 set IDs, and token 2 must equal field 2 of the second IN1.
            FlowEngine.Start(FlowEngine.LoadFlowByID(flowId, false, true),
                new FlowStateData(new DataPair("ADT_MSG", strADT)));
            FrameworkUnitTestAssertion.Assert(UnitTestController.HasToken("1"), "IN1 was not found.");
            FrameworkUnitTestAssertion.Assert(UnitTestController.HasToken("2"), "Second IN1 was not found.");
            FrameworkUnitTestAssertion.Assert(UnitTestController.GetTokenValue("2").Equals("Plan 2"), "Second IN1 has wrong data.");
        }
    }
}
