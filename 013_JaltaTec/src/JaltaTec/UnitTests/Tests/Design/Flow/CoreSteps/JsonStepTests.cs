/*
 * Unit tests for the JSON flow steps, run through the framework's IUnitTest runner. Two tests turn
 * the same nested arrays into dynamic data rows, once from a named property of a JSON object and
 * once from a bare top-level array, and check that item n of inner array r lands in row r at field
 * n. A third test checks that the JSON validity step returns false for text that is not JSON, and
 * also for null and empty input.
 */
using TorveNor.Design.Flow.Service.Execution;
using TorveNor.Design.Flow.Service;
using TorveNor.Design.Flow;
using TorveNor.ServiceLayer;
using TorveNor;

using TorveNor.Design.Flow.CoreSteps.StandardSteps;
using TorveNor.ServiceLayer.Services.ContextData;
using TorveNor.Design.Flow.CoreSteps;
using TorveNor.Design.Flow.Mapping;
using TorveNor.Design.Flow.CoreSteps.Json;
using TorveNor.Utilities.FrameworkUnitTests;

namespace JaltaTec.UnitTests.Tests.Design.Flow.CoreSteps
{
    [FrameworkUnitTestCategory("Flow Steps")]
    public class JsonStepTests : IUnitTest
    {
        /// <summary>
        /// Three inner arrays of 2, 2 and 3 items. Each inner array is expected to become one row,
        /// with its items in Field01, Field02 and so on by position. For example, "a3i3" is item 3
        /// of array 3, so it is read from dynamicRows[2].Field03.
        /// </summary>
        const string testArray = @"{ ""my array"" : [ [""a1i1"",""a1i2""],[""a2i1"",""55""],[""a3i1"",""a3i2"",""a3i3""] ] }";
        /// <summary>
        /// Holds the same inner arrays without the wrapping object, so both array tests can assert
        /// identical positions.
        /// </summary>
        const string testRawArray = @"[ [""a1i1"",""a1i2""],[""a2i1"",""55""],[""a3i1"",""a3i2"",""a3i3""] ]";
      
      public void TestGetArrayFromArrayProperty()
        {
            var dynamicRows = JsonSteps.GetDynamicDataRowFromJson(testArray, "my array");
            FrameworkUnitTestAssertion.Assert(dynamicRows[0].Field01.TextValue == "a1i1", "a1i1 is not correct item for array 1 field 1.");
            FrameworkUnitTestAssertion.Assert(dynamicRows[2].Field03.TextValue == "a3i3", "a3i3 is not correct item for array 3 field 3.");
            // "55" is a JSON string, yet this reads NumberValue. The row field is therefore
            // expected to give a numeric reading of text that parses as a number.
            FrameworkUnitTestAssertion.Assert(dynamicRows[1].Field02.NumberValue == 55, "55 is not correct item for array 2 field 2.");
        }
      
      public void TestGetArrayFromRawArray()
      {
          var dynamicRows = JsonSteps.GetDynamicDataRowFromRawJsonArray(testRawArray);
          FrameworkUnitTestAssertion.Assert(dynamicRows[0].Field01.TextValue == "a1i1", "a1i1 is not correct item for array 1 field 1.");
          FrameworkUnitTestAssertion.Assert(dynamicRows[2].Field03.TextValue == "a3i3", "a3i3 is not correct item for array 3 field 3.");
          FrameworkUnitTestAssertion.Assert(dynamicRows[1].Field02.NumberValue == 55, "55 is not correct item for array 2 field 2.");
      }

        public void JsonIsValidStepTest()
        {
            string ValidJson = "{\"EmailAddress\":\"admin@vendor.example\" }";
            // Has no braces and no quoted names, so it must not parse as JSON.
            string InValidJson = "Age: 22";
            bool result = JsonSteps.TestJsonIsValid(ValidJson);
            FrameworkUnitTestAssertion.Assert(result, "'TestJsonIsValid' step value should be true when passing valid jsonText");
            result = JsonSteps.TestJsonIsValid(InValidJson);
            FrameworkUnitTestAssertion.Assert(!result, "'TestJsonIsValid' step value should be false when passing invalid Json");
            // Null and empty input must both return false. An exception here would fail the test
            // instead of satisfying it.
            result = JsonSteps.TestJsonIsValid(null);
            FrameworkUnitTestAssertion.Assert(!result, "'TestJsonIsValid' step value should be false when passing jsonText as null");
            result = JsonSteps.TestJsonIsValid(string.Empty);
            FrameworkUnitTestAssertion.Assert(!result, "'TestJsonIsValid' step value should be false when passing jsonText as empty string");
        }
    }
}
