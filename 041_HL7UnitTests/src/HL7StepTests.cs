/*
 * Runs the GetSegmentsOfType flow step against parsed sample messages and checks what it returns
 * for one segment type at a time. Every test calls RunStepForSegmentOnMessage with a segment type
 * and an embedded resource name. The helper parses the resource with the ParseAs24 mode, passes
 * the parsed message to the step under the HL7 Message input, asserts that the step took its DONE
 * path and returns the Segment List output. The tests then assert on the first element's type or
 * on the array length, so each expected count is tied to the contents of its resource file.
 */
using System.Collections.Generic;
using System.Linq;
using Decisions.HL7;
using Decisions.HL7.DataTypes;
using Decisions.HL7.FlowSteps;
using Decisions.HL7.Message;
using Decisions.HL7.Parser;
using TorveNor.Design.Flow;
using TorveNor.Utilities.FrameworkUnitTests;
using TorveNor.Utilities.FrameworkUnitTests.Attributes;

namespace HL7UnitTests
{
    public class HL7StepTests : IUnitTest
    {
        public HL7StepTests()
        { }

        [Test]
        public void TestORCOnORM()
        {
            AbstractSegment[] orcs = RunStepForSegmentOnMessage(HL7Segment.ORC, "HL7UnitTests.Messages.ORMVanilla.hl7");
            FrameworkUnitTestAssertion.Assert(orcs[0] is ORC, "data is not an OBC.");
        }

        [Test]
        public void TestOBROnORM()
        {
            // This test uses the ORU resource, which is expected to hold exactly one OBR.
            AbstractSegment[] obrs = RunStepForSegmentOnMessage(HL7Segment.OBR, "HL7UnitTests.Messages.ORU.txt");
            FrameworkUnitTestAssertion.Assert(obrs.Length == 1, "One OBR should have been found but was not.");
        }

        [Test]
        public void TestOBXOnORM()
        {
            AbstractSegment[] obxs = RunStepForSegmentOnMessage(HL7Segment.OBX, "HL7UnitTests.Messages.ORU.txt");
            // Twelve OBX are expected from the same ORU message that has one OBR and one ORC. The
            // step therefore has to return every matching segment, not just the first.
            FrameworkUnitTestAssertion.Assert(obxs.Length == 12, "12 OBX should have been found but was not.");
        }

        [Test]
        public void TestORCOnORM2()
        {
            AbstractSegment[] orcs = RunStepForSegmentOnMessage(HL7Segment.ORC, "HL7UnitTests.Messages.ORU.txt");
            FrameworkUnitTestAssertion.Assert(orcs.Length == 1, "One ORC should have been found but was not.");
        }

        [Test]
        public void TestPIDonADT()
        {
            // Each of the five tests on this resource expects exactly one segment of its type, IN1
            // included.
            AbstractSegment[] pids = RunStepForSegmentOnMessage(HL7Segment.PID, "HL7UnitTests.Messages.MissingIN1Test.hl7");
            FrameworkUnitTestAssertion.Assert(pids.Length == 1, "One PID should have been found but was not.");
        }

        [Test]
        public void TestIN1onADT()
        {
            AbstractSegment[] ins = RunStepForSegmentOnMessage(HL7Segment.IN1, "HL7UnitTests.Messages.MissingIN1Test.hl7");
            FrameworkUnitTestAssertion.Assert(ins.Length == 1, "One IN1 should have been found but was not.");
        }

        [Test]
        public void TestDG1onADT()
        {
            AbstractSegment[] dgs = RunStepForSegmentOnMessage(HL7Segment.DG1, "HL7UnitTests.Messages.MissingIN1Test.hl7");
            FrameworkUnitTestAssertion.Assert(dgs.Length == 1, "One DG1 should have been found but was not.");
        }

        [Test]
        public void TestAL1onADT()
        {
            AbstractSegment[] als = RunStepForSegmentOnMessage(HL7Segment.AL1, "HL7UnitTests.Messages.MissingIN1Test.hl7");
            FrameworkUnitTestAssertion.Assert(als.Length == 1, "One AL1 should have been found but was not.");
        }

        [Test]
        public void TestNK1onADT()
        {
            AbstractSegment[] nks = RunStepForSegmentOnMessage(HL7Segment.NK1, "HL7UnitTests.Messages.MissingIN1Test.hl7");
            FrameworkUnitTestAssertion.Assert(nks.Length == 1, "One NK1 should have been found but was not.");
        }


        /// <summary>
        /// Returns whatever the step put under Segment List, cast to AbstractSegment[]. The only
        /// check made here is the result path, so counts and types are left to the callers.
        /// </summary>
        private AbstractSegment[] RunStepForSegmentOnMessage(HL7Segment segmentType, string embeddedMessagePath)
        {
            AbstractSegment[] result = null;

            HL7ParserOptions options = new HL7ParserOptions(false, true, true) { ParserMode = ParserMode.ParseAs24 };
            string msg = FileHelper.GetMessageFromResource(embeddedMessagePath);
            Envelope env = HL7Parser.Parse(msg, options);

            GetSegmentsOfType getSegmentsOfType = new GetSegmentsOfType();

            getSegmentsOfType.OutputSegment = segmentType;

            StepStartData someData = new StepStartData();
            // The step receives env.HL7Message under a key that matches its input name.
            someData.Data.Add("HL7 Message", env.HL7Message);

            ResultData getSegsResult = getSegmentsOfType.Run(someData);

            FrameworkUnitTestAssertion.Assert(getSegsResult.ResultPath == GetSegmentsOfType.DONE, "Wrong path returned from step.");
            result = getSegsResult["Segment List"] as AbstractSegment[];

            return result;
        }
    }
}
