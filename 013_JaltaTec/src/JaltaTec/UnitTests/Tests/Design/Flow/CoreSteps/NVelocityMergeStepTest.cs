/*
 * Tests how NVelocityMergeStep derives its merge inputs from a template. Each test sets Template,
 * and sometimes RequireBracket, then counts the entries in MergeInputData. The expected counts
 * show that braced ${name} tokens and plain $name tokens are treated differently depending on
 * RequireBracket.
 */
using TorveNor.Design.Flow.CoreSteps.StandardSteps;
using TorveNor.Utilities.FrameworkUnitTests;

namespace JaltaTec.UnitTests.Tests.Design.Flow.CoreSteps
{
    public class NVelocityMergeStepTest : IUnitTest
    {
        public void TestTokenWithBracket()
        {
            NVelocityMergeStep Step = new NVelocityMergeStep();
            Step.Template = "this$is the ${only} thing I want";

            // RequireBracket is left at its default. The template has both "$is" and "${only}",
            // yet exactly one input is expected.
            FrameworkUnitTestAssertion.Assert(Step.MergeInputData.Length == 1, "should be 1 tokens");
        }

        public void TestTokensRequiringBracket()
        {
            NVelocityMergeStep Step = new NVelocityMergeStep();
            Step.RequireBracket = true;
            Step.Template = "this$is the ${only} thing I want";

            // With brackets required, only "${only}" has the braced form, giving one input.
            FrameworkUnitTestAssertion.Assert(Step.MergeInputData.Length == 1, "should be 1 tokens");
        }

        public void TestForEachRequiringBracket()
        {
            NVelocityMergeStep Step = new NVelocityMergeStep();
            Step.RequireBracket = true;

            Step.Template = "#foreach($val in $list)";
            // Neither name has braces, so with brackets required no input is expected.
            FrameworkUnitTestAssertion.Assert(Step.MergeInputData.Length == 0, "should be 0 tokens");

            // The template has two "${" but only one closing brace, and exactly one input is
            // expected.
            Step.Template = "#foreach(${val in ${list})";
            FrameworkUnitTestAssertion.Assert(Step.MergeInputData.Length == 1, "should be 1 tokens");
        }

        public void TestForEach()
        {
            NVelocityMergeStep Step = new NVelocityMergeStep();
            Step.RequireBracket = false;

            Step.Template = "#foreach($val in $list)";
            // Two plain $ names appear here, yet only one input is expected.
            FrameworkUnitTestAssertion.Assert(Step.MergeInputData.Length == 1, "should be 1 tokens");

            Step.Template = "#foreach(${val in ${list})";
            // With RequireBracket false, the braced variants in this test and the next are
            // expected to give no inputs.
            FrameworkUnitTestAssertion.Assert(Step.MergeInputData.Length == 0, "should be 0 tokens");

            Step.Template = "#foreach($val in ${list})";
            FrameworkUnitTestAssertion.Assert(Step.MergeInputData.Length == 0, "should be 0 tokens");
        }
    }
}
