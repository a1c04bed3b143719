/*
 * Regression tests that load stored HL7 messages from embedded resources, run them through
 * HL7Parser.Parse and check the result. Well-formed samples must yield an ADT_A01 whose PID date
 * of birth or insurance group parses as expected. Malformed samples must either fail under default
 * options with an error text naming PROCEDURE, or parse without throwing when ParserMode is
 * LaxWithTypeErrorsOnly.
 */
using System;
using TorveNor.Utilities.FrameworkUnitTests;
using Decisions.HL7;
using Decisions.HL7.Parser;
using Decisions.HL7.DataTypes;
using Decisions.HL7.Message;

namespace HL7UnitTests
{
    public class HL7CLTestCases : IUnitTest
    {


        /// <summary>
        /// The expected value is midnight on 1991-05-14, and DateTime equality compares ticks, so a
        /// parsed time-of-day other than midnight also fails the check.
        /// </summary>
        public void TestDOBOnADT()
        {
            Envelope cl_env = HL7Parser.Parse(FileHelper.GetMessageFromResource("HL7UnitTests.Messages.CLAngelTestDOB.txt"));
            FrameworkUnitTestAssertion.AssertNotNull(cl_env, "Envelope should not be null.");

            FrameworkUnitTestAssertion.AssertNotNull(cl_env.HL7Messages[0], "Messages in envelope should not be null.");
            // The type check runs before the cast so that a different message type gives a
            // readable assertion message rather than an InvalidCastException.
            FrameworkUnitTestAssertion.Assert(typeof(ADT_A01) == cl_env.HL7Messages[0].GetType(), "Message is wrong type");
            ADT_A01 msg = (ADT_A01)cl_env.HL7Messages[0];
            DateTime expected = new DateTime(1991, 5, 14);
            FrameworkUnitTestAssertion.Assert(expected == msg.PID.DateofBirth.Value, "DOB is wrong.");
        }

        /// <summary>
        /// Under default options the parse is expected to throw, and the catch checks that the
        /// error text mentions PROCEDURE. The same text is then parsed again in lax mode.
        /// </summary>
        public void TestBadIN1SegmentMessageFromSynolin()
        {
            try
            {
                HL7Parser.Parse(FileHelper.GetMessageFromResource("HL7UnitTests.Messages.BrokenHL7witrhIN1.er7"));
            }
            catch (Exception ex)
            {
                FrameworkUnitTestAssertion.Assert(ex.ToString().Contains("PROCEDURE"), "Parser error should be about PROCEDURE being required.");
            }

            HL7ParserOptions opts = new HL7ParserOptions();
            opts.ParserMode = ParserMode.LaxWithTypeErrorsOnly;

            // This lax parse has no assertion: the test passes only if the call returns without
            // throwing.
            HL7Parser.Parse(FileHelper.GetMessageFromResource("HL7UnitTests.Messages.BrokenHL7witrhIN1.er7"), opts);
        }

        public void TestMissingIN1SegmentAngel265()
        {
            Envelope cl_env = HL7Parser.Parse(FileHelper.GetMessageFromResource("HL7UnitTests.Messages.MissingIN1Test.hl7"));

            // INSURANCE must hold at least one element, so the IN1 data in the sample has to reach
            // the parsed message. The cast throws if the first message is not an ADT_A01.
            FrameworkUnitTestAssertion.Assert(((ADT_A01)cl_env.HL7Messages[0]).INSURANCE.Length > 0, "IN1 is missing and should not be.");
        }

        public void TestADTCausingAnNPEFromAngelBug10842()
        {
            try
            {
                HL7Parser.Parse(FileHelper.GetMessageFromResource("HL7UnitTests.Messages.AngelBug10842.er7"));
            }
            catch (Exception e)
            {
                // The exception is converted with ToString, so the match also covers inner
                // exceptions and the stack trace text.
                FrameworkUnitTestAssertion.Assert(e.ToString().Contains("PROCEDURE"), "Parser error should be about PROCEDURE being required.");
            }
        }
        public void TestADTA03BillingsAngel()
        {
            // Only the absence of an exception is tested here; the parsed envelope is not
            // inspected.
            HL7ParserOptions opts = new HL7ParserOptions();
            opts.ParserMode = ParserMode.LaxWithTypeErrorsOnly;

            HL7Parser.Parse(FileHelper.GetMessageFromResource("HL7UnitTests.Messages.BillingsA03NPE.er7"), opts);
        }

        public void TestDOBOnADT2()
        {
            Envelope cl_env = HL7Parser.Parse(FileHelper.GetMessageFromResource("HL7UnitTests.Messages.CLAngelTestDOB2.txt"));
            FrameworkUnitTestAssertion.AssertNotNull(cl_env, "Envelope is null");
            FrameworkUnitTestAssertion.AssertNotNull(cl_env.HL7Messages[0], "No messages in envelope");
            FrameworkUnitTestAssertion.Assert(typeof(ADT_A01) == cl_env.HL7Messages[0].GetType(), "Message should be ADT_A01 but is not.");
            ADT_A01 msg = (ADT_A01)cl_env.HL7Messages[0];
            // A second sample with the same checks; here the expected birth date is midnight on
            // 1961-08-03.
            DateTime expected = new DateTime(1961, 8, 3);
            FrameworkUnitTestAssertion.Assert(expected == msg.PID.DateofBirth.Value, "DOB is incorrect");
        }

    }
}
