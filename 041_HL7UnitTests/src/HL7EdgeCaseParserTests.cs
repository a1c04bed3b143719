/*
 * Parses embedded HL7 sample messages into an Envelope and checks the result in two ways: by
 * reading fields straight off the typed message object, and by pulling the same segments out again
 * through the GetSegmentsOfType and GetSegment flow steps. The step checks pass one StepStartData
 * to several step instances in turn and read each step's output from ResultData by name.
 */
using System;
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
    public class HL7EdgeCaseParserTests : IUnitTest
    {
        public HL7EdgeCaseParserTests()
        { }

        [Test]
        public void VanillaExampleFromInternet()
        {
            HL7ParserOptions options = new HL7ParserOptions(false, true, true)
            {
                ParserMode = ParserMode.ParseAs24
            };
            // The name is the embedded resource's manifest name, which is the assembly namespace,
            // folder and file name joined by dots.
            string msg = FileHelper.GetMessageFromResource("HL7UnitTests.Messages.ORMVanilla.hl7");
            Envelope env = HL7Parser.Parse(msg, options);
            
            FrameworkUnitTestAssertion.Assert(env != null, "Envelope should not be null");
            // These asserts check two things separately: the code read from the MSH message type
            // field, and that the parser built an ORM_O01. A message whose header says ORM but
            // maps to another class still fails.
            FrameworkUnitTestAssertion.Assert("ORM" == env.HL7Messages[0].MSH.MessageType.MessageCode,
                "Message should be ORM but is not.");
            FrameworkUnitTestAssertion.Assert(env.HL7Messages[0] is ORM_O01,
                "Message should be an ORM^O01 but is not.");
        }

        [Test]
        public void ORMCustomerSampleT032095()
        {
            HL7ParserOptions options = new HL7ParserOptions(false, true, true) { ParserMode = ParserMode.ParseAs24 };
            string msg = FileHelper.GetMessageFromResource("HL7UnitTests.Messages.ORMT032095.hl7");
            Envelope env = HL7Parser.Parse(msg, options);
            
            FrameworkUnitTestAssertion.Assert(env != null, "Envelope should not be null");
            FrameworkUnitTestAssertion.Assert("ORM" == env.HL7Messages[0].MSH.MessageType.MessageCode,
                "Message should be ORM but is not.");
            FrameworkUnitTestAssertion.Assert(env.HL7Messages[0] is ORM_O01, "Message should be an ORM^O01 but is not.");
            // The asserts above read env.HL7Messages[0], while this line casts env.HL7Message with
            // as. The field checks below depend on this cast giving an ORM_O01.
            ORM_O01 order = env.HL7Message as ORM_O01;

            // Each path walks the parsed group structure. PATIENT holds PID and GT1, and ORDER
            // holds ORC plus an ORDER_DETAIL group with the OBR, so these asserts fail if a
            // segment lands in the wrong group.
            FrameworkUnitTestAssertion.Assert(order.PATIENT[0].PID.PatientAddress[0].StreetAddress.StreetorMailingAddress.StartsWith("9381"), "Address data not found.");
            FrameworkUnitTestAssertion.Assert(order.PATIENT[0].GT1 != null && order.PATIENT[0].GT1.GuarantorName[0].FamilyName.Surname == "Doe", "GT1 Family NAme needed or is not Doe");
            FrameworkUnitTestAssertion.Assert(order.ORDER[0].ORC.PlacerOrderNumber[0] != null && order.ORDER[0].ORC.PlacerOrderNumber[0].EntityIdentifier == "2121", "Placer Order Number expected 2121, but got {0}", order.ORDER[0].ORC.PlacerOrderNumber[0].EntityIdentifier);
            FrameworkUnitTestAssertion.Assert(order.ORDER[0].ORDER_DETAIL[0].OBR != null && order.ORDER[0].ORDER_DETAIL[0].OBR.UniversalServiceIdentifier.Identifier == "PHL-1004", "OBR is bunky!");
            
            //Make sure we can get the ORC through the Get Segments of Type Step (mostly just testing that we can search 
            //through a message and get the segment of the correct type and also that we can get segments out of the message).
            GetSegmentsOfType getSegmentsOfType = new GetSegmentsOfType();

            // OutputSegment picks the segment type the step searches for and is set before Run.
            getSegmentsOfType.OutputSegment = HL7Segment.ORC;

            StepStartData someData = new StepStartData();   
            // The key matches the step's input name. This same someData is reused for the OBR
            // search and the GetSegment run below.
            someData.Data.Add("HL7 Message", env.HL7Message);

            ResultData getSegsResult = getSegmentsOfType.Run(someData);

            FrameworkUnitTestAssertion.Assert(getSegsResult.ResultPath == GetSegmentsOfType.DONE, "Wrong path from step.");
            FrameworkUnitTestAssertion.Assert(getSegsResult.Values.ToArray()[0] != null, "No ORC segment found but should have been found.");
            AbstractSegment[] segmentList = getSegsResult["Segment List"] as AbstractSegment[];
            FrameworkUnitTestAssertion.Assert(segmentList[0] is ORC, "data is not an orc.");
            // The step must return the same placer order number that was asserted directly on the
            // message, which ties the step's output to the parsed segment's data.
            FrameworkUnitTestAssertion.Assert((segmentList[0] as ORC).PlacerOrderNumber[0].EntityIdentifier == "2121", "ORC found from GetSegments Step didn't work.");

            //Make sure we can get an OBR segment (just a segment from within an ORDER group).
            GetSegmentsOfType getSegmentsOfType2 = new GetSegmentsOfType();

            // OBR sits in ORDER_DETAIL inside ORDER, so this search has to reach nested groups.
            getSegmentsOfType2.OutputSegment = HL7Segment.OBR;
            getSegsResult = getSegmentsOfType2.Run(someData);
            FrameworkUnitTestAssertion.Assert(getSegsResult.ResultPath == GetSegmentsOfType.DONE, "Wrong path from step.");
            FrameworkUnitTestAssertion.Assert(getSegsResult.Values.ToArray()[0] != null, "No OBR segment found but should have been found.");
            AbstractSegment[] segmentList2 = getSegsResult["Segment List"] as AbstractSegment[];

            //Test getting a single segment
            GetSegment getSegment = new GetSegment();
            getSegment.OutputSegment = HL7Segment.OBR;

            // GetSegment reads the same input key but returns a single segment under the Segment
            // output, not an array.
            ResultData getSegResult = getSegment.Run(someData);
            AbstractSegment segment = getSegResult["Segment"] as AbstractSegment;

            FrameworkUnitTestAssertion.Assert(segment is OBR, "data is not an OBR.");

            FrameworkUnitTestAssertion.Assert((segment as OBR).UniversalServiceIdentifier.Identifier == "PHL-1004", "OBR found from GetSegments Step didn't work.");
        }
    }
}
