/*
 * Declares an exception type and a unit-test flow step whose Run throws that exception every time,
 * so no result is ever returned.
 */
using System;
using TorveNor.Design.Flow;
using TorveNor.Design.Flow.Mapping;

namespace JaltaTec.UnitTests.TestSteps
{
    public class UnitTestMaybeCatchableException : Exception
    {
    }

    [AutoRegisterStep("Throw Uncatchable", "Unit Tests")]
    public class TestStepForNotCatchableException : ISyncStep
    {
        /// <summary>
        /// This single outcome exists only to fill the ISyncStep contract; Run never reaches it.
        /// </summary>
        public OutcomeScenarioData[] OutcomeScenarios => new[] { new OutcomeScenarioData("Will Not Happen") };

        public ResultData Run(StepStartData data)
        {
            throw new UnitTestMaybeCatchableException();
        }
    }
}
