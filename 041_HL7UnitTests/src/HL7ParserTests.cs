/*
 * Parses HL7 v2 text, mostly from embedded resources and once inline, and checks the resulting
 * Envelope: the MSH message code, the generated message class chosen for it, and selected groups,
 * segments and fields. Most tests set ParserMode to FAIL_ON_UNDEFINED or FAIL_ON_INVALID on their
 * options, while some call the one-argument Parse and take its defaults. Negative tests expect
 * Parse to throw and check the exception type or text, calling AssertAlways when no exception
 * arrives. The last test sweeps every embedded resource whose name ends in .out.
 */
using System;
using System.Linq;
using Decisions.HL7;
using TorveNor.Utilities.FrameworkUnitTests;
using Decisions.HL7.Message;
using Decisions.HL7.Generated.PublicHealthReporting_v1_0_1;
using TorveNor.Design.ConfigurationStorage.Attributes;
using Decisions.HL7.DataTypes;
using Decisions.HL7.Builder;
using Decisions.HL7.Parser;
using Decisions.HL7.Generated.AbstractMessage;
using Decisions.HL7.Message.Common;

namespace HL7UnitTests
{
	/// <summary>
	/// The methods share no fields, so each builds its own options and parse result and they do not
	/// depend on each other's order.
	/// </summary>
	public class HL7ParserTests : IUnitTest
	{
        public void SIUTestsForBelvanorAppliedLogicExtraSegments()
        {
            // The same options object is reused for the second resource below, so both parses run
            // in FAIL_ON_UNDEFINED mode.
            Decisions.HL7.HL7ParserOptions options = new HL7ParserOptions(false, true, true);
			string messageText = FileHelper.GetMessageFromResource("HL7UnitTests.Messages.SIU_S12 as HL7.txt");
			options.ParserMode = Decisions.HL7.Parser.ParserMode.FAIL_ON_UNDEFINED;
			var siuResult = HL7Parser.Parse(messageText, options);
            FrameworkUnitTestAssertion.Assert(siuResult != null, "Envelope should not be null");
            // MessageCode is the first component of the MSH message type, for example SIU out of
            // SIU^S12.
            FrameworkUnitTestAssertion.Assert("SIU" == siuResult.HL7Messages[0].MSH.MessageType.MessageCode, "Message should be SIU but is not.");
            FrameworkUnitTestAssertion.Assert(siuResult.HL7Messages[0] is SIU_S12, "Message should be an SI^S12 but is not.");
            // ExtraSegments holds segment strings, as the StartsWith call shows; exactly one is
            // allowed here, and the next lines require it to be a PR1.
            FrameworkUnitTestAssertion.Assert(siuResult.HL7Message.ExtraSegments.Length == 1, "Expected this message to have extra segments.");
            // FirstOrDefault yields null when no string starts with PR1, which the following
            // assertion rejects.
            var prSeg = siuResult.HL7Message.ExtraSegments.FirstOrDefault(x => x.StartsWith("PR1"));
			FrameworkUnitTestAssertion.Assert(prSeg != null, "Expected PR1 data in extra segments.");

			messageText = FileHelper.GetMessageFromResource("HL7UnitTests.Messages.SIU_S12 as HL7.2.txt");
            siuResult = HL7Parser.Parse(messageText, options);
			FrameworkUnitTestAssertion.Assert(siuResult != null, "Envelope should not be null");
            FrameworkUnitTestAssertion.Assert("SIU" == siuResult.HL7Messages[0].MSH.MessageType.MessageCode, "Message should be SIU but is not.");
            FrameworkUnitTestAssertion.Assert(siuResult.HL7Messages[0] is SIU_S12, "Message should be an SI^S12 but is not.");
            // This second resource must leave nothing in ExtraSegments.
            FrameworkUnitTestAssertion.Assert(siuResult.HL7Message.ExtraSegments.Length == 0, "Expected this message to have NO extra segments.");
            // Ten GENERAL_RESOURCE groups after the cast to SIU_S12 is the count the assertion
            // text ties to all AIG segments being accepted.
            FrameworkUnitTestAssertion.Assert((((SIU_S12)siuResult.HL7Message).GENERAL_RESOURCE.Length == 10), "Expected all AIG segements to be valid.");
        }
		public void A11ADTTest()
		{
			string messageText = @"MSH|^~\&|HQ|E||MCM|201410201459||ADT^A11|090787900P1088163201|P|2.4
EVN|A01|201410201459|201410201459|PAT|TESTCLERK
PID|||1003^^^MRN^MR~2103^^^EID^PI|2103^^^EID|ZENDER^BRUCE^A^||19640927|M||AA|375 LAZY QUAY^^AMIGO^MI^38963-1801^US^H||(662)268-5429|(662)268-5430|ENG|S|BAH|1003|194-27-3974|
NK1|01|ZENDER^CALVIN^|ASC|8467 WISHING PINE BEND^^MORNINGVIEW^ME^04849-2931^US^H^^SL|(207)417-6842|(207)417-6842|1||||||||M|19451125||||ENG|||||BAH||||||||||AA
PV1|||ADMIT|E|||1234^Cooper^Sheldon||8888^Marlow^Evan|CADLY||||7||N|1234^Cooper^Sheldon|OBS|1003|MED01||||||||||||||||||||||||201410201459|
PV2||6||||||201410201459
AL1|01||^MILK ALLERGY||BLISTERS|
DG1|01||^LEUKEMIA|
PR1|||BT^Blood Transfusion|Blood Transfusion|201410201459
IN1|001|ABC||AMERICAN FAMILY INSURANCE|1144 SUNNY TOWNLINE^^NINETYFOUR^ND^58609-0089|CREAK^CHARLES|(701)377-9801^PRN^^^^^|21402||101302|CATAVAGE|||||ZENDER^BRUCE^|SEL|19640927|375 LAZY QUAY^^AMIGO^MI^38963-1801|||1||||||||||||||ABD0023452";

			// Unlike most tests here, options start from the parameterless constructor before the
			// mode is set.
			var parserOptions = new HL7ParserOptions();
            parserOptions.ParserMode = Decisions.HL7.Parser.ParserMode.FAIL_ON_UNDEFINED;
			// There are no assertions: the test passes as long as Parse does not throw on this A11
			// message in FAIL_ON_UNDEFINED mode, and the result is otherwise unused.
			var result = HL7Parser.Parse(messageText, parserOptions);
		}
		public void TestMultiMessageEnvelope()
		{
			Decisions.HL7.HL7ParserOptions options = new HL7ParserOptions(false, true, true);
            options.ParserMode = Decisions.HL7.Parser.ParserMode.FAIL_ON_UNDEFINED;
			string theMessage = FileHelper.GetMessageFromResource("HL7UnitTests.Messages.msgALL.er7");
			Envelope result = HL7Parser.Parse(theMessage, options);
			FrameworkUnitTestAssertion.Assert(result != null, "Envelope should not be null");
			FrameworkUnitTestAssertion.Assert("ADT" == result.HL7Messages[0].MSH.MessageType.MessageCode, "Message should be ADT but is not.");
			FrameworkUnitTestAssertion.Assert(result.HL7Messages[0] is ADT_A04, "Message should be an ADT^A04 but is not.");
			// MessageCount counts every message in the envelope; ten are required, though only the
			// first is type-checked as ADT_A04.
			FrameworkUnitTestAssertion.Assert(10 == result.MessageCount, "There should have been 10 messages in the envelope.");
		}

		public void TestDG1DateIssueKindred()
		{
			Decisions.HL7.HL7ParserOptions options = new HL7ParserOptions(false, true, true);
            options.ParserMode = Decisions.HL7.Parser.ParserMode.FAIL_ON_UNDEFINED;
			string theMessage = FileHelper.GetMessageFromResource("HL7UnitTests.Messages.KindredDG1DateA01.txt");
			// Beyond a parse that does not throw, only the envelope, the ADT code and the ADT_A01
			// class are checked for this resource.
			Envelope result = HL7Parser.Parse(theMessage, options);
			FrameworkUnitTestAssertion.Assert(result != null, "Envelope should not be null");
			FrameworkUnitTestAssertion.Assert("ADT" == result.HL7Messages[0].MSH.MessageType.MessageCode, "Message should be ADT but is not.");
			FrameworkUnitTestAssertion.Assert(result.HL7Messages[0] is ADT_A01, "Message should be an ADT^A01 but is not.");
		}

		public void TestCorePointORUWithMultipleNTESections()
		{
			Decisions.HL7.HL7ParserOptions options = new HL7ParserOptions(false, true, true);

			options.ParserMode = Decisions.HL7.Parser.ParserMode.FAIL_ON_UNDEFINED;
			string theMessage = FileHelper.GetMessageFromResource("HL7UnitTests.Messages.CorePointORU.hl7");
			Envelope result = HL7Parser.Parse(theMessage, options);
			FrameworkUnitTestAssertion.Assert(result != null, "Envelope should not be null");
			FrameworkUnitTestAssertion.Assert("ORU" == result.HL7Messages[0].MSH.MessageType.MessageCode, "Message should be ORU but is not.");
			FrameworkUnitTestAssertion.Assert(result.HL7Messages[0] is ORU_R01, "Message should be an ORU^R01 but is not.");

			ORU_R01 resultOru = result.HL7Messages[0] as ORU_R01;
			// Each ORDER_OBSERVATION group of the first RESPONSE is serialized back to ER7 to find
			// the one mentioning RESULT 1; other groups are skipped, and if none match, no NTE
			// counts are checked at all.
			foreach (var order in resultOru.RESPONSE[0].ORDER_OBSERVATION)
			{
				// Fresh default options are used for serialization, independent of the options
				// that parsed the message.
				string orderText = order.GetER7(new Decisions.HL7.HL7ParserOptions());
				if (orderText.Contains("RESULT 1"))
				{
					// Three NTE segments must sit under the first OBSERVATION and one under the
					// second, so the notes are split across observations rather than gathered on
					// one.
					FrameworkUnitTestAssertion.Assert(order.OBSERVATION[0].NTE.Length == 3, "NTE not found with first obx");
					FrameworkUnitTestAssertion.Assert(order.OBSERVATION[1].NTE.Length == 1, "NTE not found with second obx");
				}
			}
		}

		public void ORUTest()
		{
			Decisions.HL7.HL7ParserOptions options = new HL7ParserOptions(false, true, true);
			// This test uses FAIL_ON_INVALID instead of FAIL_ON_UNDEFINED.
			options.ParserMode = Decisions.HL7.Parser.ParserMode.FAIL_ON_INVALID;
			string theMessage = FileHelper.GetMessageFromResource("HL7UnitTests.Messages.ORU.hl7");
			Envelope result = HL7Parser.Parse(theMessage, options);
			FrameworkUnitTestAssertion.Assert(result != null, "Envelope should not be null");
			FrameworkUnitTestAssertion.Assert("ORU" == result.HL7Messages[0].MSH.MessageType.MessageCode, "Message should be ORU but is not.");
			FrameworkUnitTestAssertion.Assert(result.HL7Messages[0] is ORU_R01, "Message should be an ORU^R01 but is not.");
			FrameworkUnitTestAssertion.Assert(result.MessageCount == 1, "There should have been 1 message in the envelope.");
			ORU_R01 msg = result.HL7Messages[0] as ORU_R01;
			FrameworkUnitTestAssertion.Assert(msg.RESPONSE != null && msg.RESPONSE[0] != null, "Observation Response is empty");
			FrameworkUnitTestAssertion.Assert(msg.RESPONSE[0].ORDER_OBSERVATION!=null && msg.RESPONSE[0].ORDER_OBSERVATION.Length>0, "OBSERVATION GROUP OBX is empty");
			// NTE is read from the second ORDER_OBSERVATION group, index 1.
			FrameworkUnitTestAssertion.Assert(msg.RESPONSE[0].ORDER_OBSERVATION[1].NTE != null, "OBX Notes (NTE) is empty");
		}


		public void ORUOBXSubSegmentTest()
		{
			Decisions.HL7.HL7ParserOptions options = new HL7ParserOptions(false, true, true);
			options.ParserMode = Decisions.HL7.Parser.ParserMode.FAIL_ON_UNDEFINED;
			string theMessage = FileHelper.GetMessageFromResource("HL7UnitTests.Messages.VellaFen.Hl7.txt");
			Envelope result = HL7Parser.Parse(theMessage, options);
			FrameworkUnitTestAssertion.Assert(result != null, "Envelope should not be null");
			FrameworkUnitTestAssertion.Assert("ORU" == result.HL7Messages[0].MSH.MessageType.MessageCode, "Message should be ORU but is not.");
			// The parser must pick ORU_R30 here, not ORU_R01 as for the other ORU resources.
			FrameworkUnitTestAssertion.Assert(result.HL7Messages[0] is ORU_R30, "Message should be an ORU^R30 but is not.");
			FrameworkUnitTestAssertion.Assert(result.MessageCount == 1, "There should have been 1 message in the envelope.");
			ORU_R30 msg = result.HL7Messages[0] as ORU_R30;
			FrameworkUnitTestAssertion.Assert(msg.OBSERVATION != null && msg.OBSERVATION[0] != null, "Observation is empty");
			FrameworkUnitTestAssertion.Assert(msg.OBSERVATION[0].OBX.ObservationValue.Length>1, "OBX in message should have more than one value.");
			// ObservationValue is a repeating field; index 5 needs at least six repetitions, and
			// the varies1 part of the sixth must read Occlusion.
			FrameworkUnitTestAssertion.Assert(msg.OBSERVATION[0].OBX.ObservationValue[5].varies1.Equals("Occlusion"), "OBX in message should have more than one value.");
		}


		public void ToallyInvalidORU()
		{
			Decisions.HL7.HL7ParserOptions options = new HL7ParserOptions(false, true, true);
			options.ParserMode = Decisions.HL7.Parser.ParserMode.FAIL_ON_INVALID;
			try
			{
				string theMessage = FileHelper.GetMessageFromResource("HL7UnitTests.Messages.NotRealORU.hl7");
				Envelope result = HL7Parser.Parse(theMessage, options);
				// The resource names a message type with no generated class, so Parse must throw;
				// this line runs only if it returns instead.
				FrameworkUnitTestAssertion.AssertAlways("Parser should never be able to create an ORU^R321 because it doesn't exist.");
			}
			catch (Exception ex)
			{
				// The caught exception's Message must contain the phrase used for message types
				// the parser does not know.
				FrameworkUnitTestAssertion.Assert(ex.Message.Contains("is not a valid message type") , "Message parsing error message was not the expected message for bad parsing.");
			}
		}

        public void ParseSimpleADT()
        {
            // The one-argument Parse overload is used, so parser defaults apply.
            Envelope envelope = HL7Parser.Parse(FileHelper.GetMessageFromResource("HL7UnitTests.Messages.ADTA04.txt"));
			FrameworkUnitTestAssertion.Assert(envelope != null, "Envelope should be not be null.");
            FrameworkUnitTestAssertion.Assert("ADT" == envelope.HL7Messages[0].MSH.MessageType.MessageCode, "Message should be an ADT but is not.");
            FrameworkUnitTestAssertion.Assert(envelope.HL7Messages[0] is ADT_A04, "Message should be an ADT^A04");
			// PV1, PID and NK1 are read after casting to ADT_A04; the checks use the ID component
			// of VisitNumber and the first PatientName repetition.
			FrameworkUnitTestAssertion.AssertNotNull(((ADT_A04) envelope.HL7Messages[0]).PV1, "The PV1 should not be null.");
            FrameworkUnitTestAssertion.Assert("2688684" == ((ADT_A04)envelope.HL7Messages[0]).PV1.VisitNumber.ID, "The visit number should be 2688684");
			FrameworkUnitTestAssertion.AssertNotNull(((ADT_A04)envelope.HL7Messages[0]).PID, "The PID should not be null.");
			FrameworkUnitTestAssertion.Assert("JOHN" == ((ADT_A04)envelope.HL7Messages[0]).PID.PatientName[0].GivenName, "Patient first name should be John but isn't.");
            FrameworkUnitTestAssertion.Assert("DOE" == ((ADT_A04)envelope.HL7Messages[0]).PID.PatientName[0].FamilyName.Surname, "Patient surname should be DOE but is not.");
			FrameworkUnitTestAssertion.AssertNotNull(((ADT_A04)envelope.HL7Messages[0]).NK1, "NK1 is null but should not be.");
        }

		public void ParseOwnSurname()
		{
			Envelope envelope = HL7Parser.Parse(FileHelper.GetMessageFromResource("HL7UnitTests.Messages.ADTA04WithOwnSurname.txt"));
			FrameworkUnitTestAssertion.Assert(envelope != null, "Envelope should be not be null.");
			FrameworkUnitTestAssertion.Assert("ADT" == envelope.HL7Messages[0].MSH.MessageType.MessageCode, "Message should be an ADT but is not.");
			FrameworkUnitTestAssertion.Assert(envelope.HL7Messages[0] is ADT_A04, "Message should be an ADT^A04");
			FrameworkUnitTestAssertion.AssertNotNull(((ADT_A04)envelope.HL7Messages[0]).PID, "The PID should not be null.");
			FrameworkUnitTestAssertion.Assert("JOHN" == ((ADT_A04)envelope.HL7Messages[0]).PID.PatientName[0].GivenName, "Patient first name should be John but isn't.");
			FrameworkUnitTestAssertion.Assert("DOE" == ((ADT_A04)envelope.HL7Messages[0]).PID.PatientName[0].FamilyName.Surname, "Patient surname should be DOE but is not.");
			// OwnSurname is a separate component of FamilyName from Surname, and both must be
			// filled from the same name repetition.
			FrameworkUnitTestAssertion.Assert("JONES" == ((ADT_A04)envelope.HL7Messages[0]).PID.PatientName[0].FamilyName.OwnSurname, "Patient own surname should be JONES but is not.");
		}


        public void ParseSimpleDFT()
        {
			Envelope envelope = HL7Parser.Parse(FileHelper.GetMessageFromResource("HL7UnitTests.Messages.DFTP03.txt"));
			FrameworkUnitTestAssertion.Assert(envelope != null, "Message should not be null, but currently is.");
			FrameworkUnitTestAssertion.Assert("DFT" == envelope.HL7Messages[0].MSH.MessageType.MessageCode, "Message is not a DFT and it should be");
			FrameworkUnitTestAssertion.Assert(envelope.HL7Messages[0] is DFT_P03, "Message should be a DFT^P03");
			// FINANCIAL is an array of groups; the transaction code is checked on the FT1 of the
			// first one.
			FINANCIAL_DFT_P03[] financials = ((DFT_P03)envelope.HL7Messages[0]).FINANCIAL;
			FrameworkUnitTestAssertion.AssertNotNull(financials, "Financial group should not be null.");
			FrameworkUnitTestAssertion.AssertNotNull(financials[0].FT1, "FT1 segment should not be null.");
			FrameworkUnitTestAssertion.Assert(financials[0].FT1.TransactionCode.Identifier == "10120", "FT1 ID is not ok.");
        }

		public void ParseADTA08WrongVersion()
		{
			// Only the envelope, the ADT code and the ADT_A08 class are checked for this resource.
			Envelope envelope = HL7Parser.Parse(FileHelper.GetMessageFromResource("HL7UnitTests.Messages.ADTA08from25.txt"));
			FrameworkUnitTestAssertion.Assert(envelope != null , "Envelope is not null");
			FrameworkUnitTestAssertion.Assert("ADT" == envelope.HL7Messages[0].MSH.MessageType.MessageCode, "Message is not an ADT");
			FrameworkUnitTestAssertion.Assert(envelope.HL7Messages[0] is ADT_A08, "Message is not an ADT^A08");			
		}

		public void GoodErrorMSGBadDate()
		{
			try
			{
				Envelope envelope = HL7Parser.Parse(FileHelper.GetMessageFromResource("HL7UnitTests.Messages.baddate.er7"));
			}
			catch (Exception ex)
			{
				// ToString is searched instead of Message, so text from inner exceptions counts
				// too.
				FrameworkUnitTestAssertion.Assert(ex.ToString().Contains("Cannot determine the format for date"), "Expected a date parser error, but didn't find it.");
				// Returning here skips the failure below, which is reached only when Parse
				// succeeds.
				return;
			}
			FrameworkUnitTestAssertion.AssertAlways("This message should always fail with a date parse problem, but did not.");

		}

        public void ParseSimpleORU()
        {
            Decisions.HL7.HL7ParserOptions options = new HL7ParserOptions(false, true, true);
            options.ParserMode = Decisions.HL7.Parser.ParserMode.FAIL_ON_UNDEFINED;
			// This ORU.txt resource, separate from ORU.hl7 above, is checked only for its code and
			// the ORU_R01 class.
			Envelope envelope = HL7Parser.Parse(FileHelper.GetMessageFromResource("HL7UnitTests.Messages.ORU.txt"), options);
			FrameworkUnitTestAssertion.Assert(envelope != null, "Message envelope is not null");
			FrameworkUnitTestAssertion.Assert("ORU" == envelope.HL7Messages[0].MSH.MessageType.MessageCode, "Message type should be ORU but is not.");
			FrameworkUnitTestAssertion.Assert(envelope.HL7Messages[0] is ORU_R01, "Message is an ORU^R01 but is not.");
        }

		public void ParseZPM()
		{
			Decisions.HL7.HL7ParserOptions options = new HL7ParserOptions(false, true, true);
			options.ParserMode = Decisions.HL7.Parser.ParserMode.FAIL_ON_UNDEFINED;
			Envelope envelope = HL7Parser.Parse(FileHelper.GetMessageFromResource("HL7UnitTests.Messages.ZPM.txt"), options);
			FrameworkUnitTestAssertion.Assert(envelope != null, "Message envelope is not null");
			// Only the MSH message code is compared, so no generated class is required for ZPM.
			FrameworkUnitTestAssertion.Assert("ZPM" == envelope.HL7Messages[0].MSH.MessageType.MessageCode, "Message type should be ORU but is not.");
		}

        public void ParseSimpleMFN()
        {
			Envelope envelope = HL7Parser.Parse(FileHelper.GetMessageFromResource("HL7UnitTests.Messages.MFN.txt"));
			FrameworkUnitTestAssertion.Assert(envelope != null, "Message envelope should not be null.");
			// Only the envelope and the MSH code are checked for this MFN resource.
			FrameworkUnitTestAssertion.Assert("MFN" == envelope.HL7Messages[0].MSH.MessageType.MessageCode, "Message type should be an MFN but is not.");
        }

		public void FailDFTWithoutFT1()
		{
			try
			{
				Envelope envelope = HL7Parser.Parse(FileHelper.GetMessageFromResource("HL7UnitTests.Messages.DFTP03NOFT1.txt"));
			}
			catch (SegmentRequiredException)
			{
				// this is what we want. It didn't parse because the FT1 was required.
				return;
			}
			// Reached only when Parse returns without a SegmentRequiredException; any other
			// exception type is not caught here and leaves the method.
			FrameworkUnitTestAssertion.AssertAlways("Required segment did not trip the parser, but should have.");
		}

		public void TestABunchOfMessages()
		{
			// All manifest resource names of this test assembly are listed; only those ending in
			// .out are parsed.
			var files = this.GetType().Assembly.GetManifestResourceNames();
			foreach (var f in files)
			{
				if (f.EndsWith(".out"))
				{
					try
					{
						// Resources ending in .501.out, .502.out or .503.out get FAIL_ON_UNDEFINED
						// options, while every other .out resource is parsed with defaults.
						if(f.EndsWith(".501.out") || f.EndsWith(".502.out") || f.EndsWith(".503.out")) 
						{
							var env = HL7Parser.Parse(FileHelper.GetMessageFromResource(f),new HL7ParserOptions()
							{
								ParserMode = Decisions.HL7.Parser.ParserMode.FAIL_ON_UNDEFINED
							});
							FrameworkUnitTestAssertion.AssertNotNull(env, "Envelope should not be null.");
						}
						else
						{
							var env = HL7Parser.Parse(FileHelper.GetMessageFromResource(f));
							FrameworkUnitTestAssertion.AssertNotNull(env , "Couldn't parse: " + f);
						}
					}
					catch (SegmentRequiredException e)
					{
						// A missing required segment becomes a failure naming the resource; other
						// exception types are not caught here and end the sweep.
						FrameworkUnitTestAssertion.AssertAlways("Couldn't Parse: " + f + " " + e.ToString());
					}
				}
			}
		}
    }
}
