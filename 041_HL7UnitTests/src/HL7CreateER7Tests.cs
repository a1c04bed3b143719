/*
 * Builds minimal ADT_A01 messages in code and serializes them to ER7 pipe-delimited text. Each
 * message sets only the sending facility's UniversalID, and two of them also set a PID death date.
 * Text is produced either by GetER7 with the version taken from HL7ParserOptions, or by
 * ProcessingSteps.GetMessageAsER7TextWithVersion. The assertions fix the MSH prefix, the version
 * written near the end of MSH, and how a DTM value is written with and without
 * RemoveMillisFromDateTimes.
 */
using System;
using Decisions.HL7.Message;
using TorveNor.Utilities.FrameworkUnitTests;
using Decisions.HL7.Parser;
using Decisions.HL7;
using Decisions.HL7.DataTypes;
using Decisions.HL7.FlowSteps;

namespace HL7UnitTests
{
    public class HL7CreateER7Tests : IUnitTest
    {
        public void TestGetSimpleER7()
        {
            ADT_A01 toCreate = new ADT_A01();
            toCreate.MSH = new MSH();
            toCreate.MSH.SendingFacility = new HD();
            toCreate.MSH.SendingFacility.UniversalID = "Test123";
            HL7ParserOptions po = new HL7ParserOptions();
            // The version comes from the options object, and "2.7" must appear in the MSH output.
            po.Version = HL7Version.Version27;
            string er7 = toCreate.GetER7(po);
            FrameworkUnitTestAssertion.AssertNotNull(er7, "ER7 version string should not be null.");
            // Expected prefix: the "|" separator, the encoding characters ^~\& (the backslash is
            // escaped in C#), an empty sending application field, then "^Test123", where
            // UniversalID lands after an empty first component.
            FrameworkUnitTestAssertion.Assert(er7.StartsWith("MSH|^~\\&||^Test123|||"), "MSH does not start with correct format.");
            // Without PID or other segments, MSH is the whole output, so it must end with the
            // version followed by a run of empty trailing fields.
            FrameworkUnitTestAssertion.Assert(er7.EndsWith("|2.7|||||||||||||"), "MSH does not end with correct format.");
        }
        public void TestEr7As28()
        {
            ADT_A01 toCreate = new ADT_A01();
            toCreate.MSH = new MSH();
            toCreate.MSH.SendingFacility = new HD();
            toCreate.MSH.SendingFacility.UniversalID = "Test123";
            // Here the version is passed to the flow step directly instead of through
            // HL7ParserOptions, and the MSH must carry "2.8".
            string er7 = ProcessingSteps.GetMessageAsER7TextWithVersion(toCreate, HL7Version.Version28);
            FrameworkUnitTestAssertion.AssertNotNull(er7, "ER7 version string should not be null.");
            FrameworkUnitTestAssertion.Assert(er7.StartsWith("MSH|^~\\&||^Test123|||"), "MSH does not start with correct format.");
            FrameworkUnitTestAssertion.Assert(er7.EndsWith("|2.8|||||||||||||"), "MSH does not end with correct format.");
        }
        public void TestEr7As22()
        {
            ADT_A01 toCreate = new ADT_A01();
            toCreate.MSH = new MSH();
            toCreate.MSH.SendingFacility = new HD();
            toCreate.MSH.SendingFacility.UniversalID = "Test123";
            // The same message written as version 2.2 must keep the MSH layout and change only the
            // version value.
            string er7 = ProcessingSteps.GetMessageAsER7TextWithVersion(toCreate, HL7Version.Version22);
            FrameworkUnitTestAssertion.AssertNotNull(er7, "ER7 version string should not be null.");
            FrameworkUnitTestAssertion.Assert(er7.StartsWith("MSH|^~\\&||^Test123|||"), "MSH does not start with correct format.");
            FrameworkUnitTestAssertion.Assert(er7.EndsWith("|2.2|||||||||||||"),"MSH does not end with correct format.");
        }

        public void TestEr7DateNoMS()
        {
            ADT_A01 toCreate = new ADT_A01();
            toCreate.MSH = new MSH();
            toCreate.MSH.SendingFacility = new HD();
            toCreate.MSH.SendingFacility.UniversalID = "Test123";
            toCreate.PID = new PID();
            toCreate.PID.PatientDeathDateandTime = new DTM();
            // DateTime.Parse("2017-01-01") yields midnight, so the formatted value is all zeros
            // after the date.
            toCreate.PID.PatientDeathDateandTime.Value = DateTime.Parse("2017-01-01");
            // With RemoveMillisFromDateTimes the DTM is written to the second as 20170101000000
            // (14 digits).
            string er7 = ProcessingSteps.GetMessageAsER7TextWithVersion(toCreate, HL7Version.Version28, new TextParsingOptions() { RemoveMillisFromDateTimes = true});
            FrameworkUnitTestAssertion.AssertNotNull(er7, "ER7 version string should not be null.");
            FrameworkUnitTestAssertion.Assert(er7.StartsWith("MSH|^~\\&||^Test123|||"), "MSH does not start with correct format.");
            // The PID segment ends the output and has no fields set other than the death date, so
            // only the date appears among the empty fields.
            FrameworkUnitTestAssertion.Assert(er7.EndsWith("PID|||||||||||||||||||||||||||||20170101000000||||||||||||"),
                "Millisceonds did not get removed.");
        }
        public void TestEr7DateSTD()
        {
            ADT_A01 toCreate = new ADT_A01();
            toCreate.MSH = new MSH();
            toCreate.MSH.SendingFacility = new HD();
            toCreate.MSH.SendingFacility.UniversalID = "Test123";
            toCreate.PID = new PID();
            toCreate.PID.PatientDeathDateandTime = new DTM();
            toCreate.PID.PatientDeathDateandTime.Value = DateTime.Parse("2017-01-01");
            // With default options the same midnight value gains three millisecond digits,
            // 20170101000000000 (17 digits).
            string er7 = ProcessingSteps.GetMessageAsER7TextWithVersion(toCreate, HL7Version.Version28);
            FrameworkUnitTestAssertion.AssertNotNull(er7, "ER7 version string should not be null.");
            FrameworkUnitTestAssertion.Assert(er7.StartsWith("MSH|^~\\&||^Test123|||"), "MSH does not start with correct format.");
            FrameworkUnitTestAssertion.Assert(er7.EndsWith("PID|||||||||||||||||||||||||||||20170101000000000||||||||||||"),
                "Date did not get formatted as expected.");
        }

    }
}
