/*
 * Tests HL7TextParsingSteps.ReplaceDataInSegmentByPositionInMessage on a raw ER7 string. The test
 * replaces one PID field by position and checks that the neighbouring fields are unchanged.
 */
using System;
using TorveNor.Utilities.FrameworkUnitTests;
using Decisions.HL7.FlowSteps;


namespace HL7UnitTests
{
    public class HL7TextParsingStepTests : IUnitTest
    {

        public void TestReplaceSegmentDataATPosition()
        {
            HL7TextParsingSteps hl7 = new HL7TextParsingSteps();
            // Position 7 counts fields after the segment name: 1, empty, VC55558888, empty,
            // Test^Elvis, empty, then the birth date. So 19700626000000000 becomes 19701227.
            string updateMessage = hl7.ReplaceDataInSegmentByPositionInMessage(ADT_MSG, "PID", 7, "19701227", false);
            FrameworkUnitTestAssertion.Assert(updateMessage.Contains("PID|1||VC55558888||Test^Elvis||19701227|M|||||||||BUD|"), "Date was not replaced in PID correctly.");
        }
        /// <summary>
        /// Segments are separated by \r\n, and the PID birth date is written with 17 digits,
        /// including milliseconds.
        /// </summary>
        public static string ADT_MSG = "MSH|^~\\&|Vanguard^1234^ISO|VC|InvalidReceivingApp|VC|20170818095533000||ADT^A60||D|2.7||||||~|||||||\r\nEVN|A60|20170818095533000|||||\r\nPID|1||VC55558888||Test^Elvis||19700626000000000|M|||||||||BUD|VC5555888888|403-27-6734||||||||||||||||||||||\r\nIAM|1|AA^animal allergy|^cat allergy||rash or hives~~~|A^add allergy|{1; 11615}VC55558888||||||20170818095533000|doej^Doe^John^B^^^MD||||doej^Doe^John^B^^^MD||20170818095533000||||||||||";
        public static string ADT_MSG_RES = "MSH|^~\\&|Vanguard^1234^ISO|VC|InvalidReceivingApp|VC|20170818095533000||ADT^A60||D|2.7||||||~|||||||\r\nEVN|A60|20170818095533000|||||\r\nPID|1||VC55558888||Test^Elvis||19701227|M|||||||||BUD|VC5555888888|403-27-6734||||||||||||||||||||||\r\nIAM|1|AA^animal allergy|^cat allergy||rash or hives~~~|A^add allergy|{1; 11615}VC55558888||||||20170818095533000|doej^Doe^John^B^^^MD||||doej^Doe^John^B^^^MD||20170818095533000||||||||||";
    }
}
