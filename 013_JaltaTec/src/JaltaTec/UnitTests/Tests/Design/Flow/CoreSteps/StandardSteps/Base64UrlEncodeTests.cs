/*
 * Checks that Base64UrlSteps encodes six short strings to known URL-safe Base64 text and decodes
 * each result back to the original. Setup stores a Base64UrlSteps instance, but the test calls
 * only the static Base64UrlEncode and Base64UrlDecode.
 */
using TorveNor.Design.Flow.CoreSteps.StandardSteps;
using TorveNor.Utilities.FrameworkUnitTests;

namespace JaltaTec.UnitTests.Tests.Design.Flow.CoreSteps.StandardSteps
{
    [FrameworkUnitTestCategory("Flow Steps")]
    internal class Base64UrlEncodeTests : IUnitTest
    {
        private Base64UrlSteps encodeStep;

        [UnitTestSetupMethod()]
        public void Setup()
        {
            encodeStep = new Base64UrlSteps();
        }

        public void TestBase64UrlEncodeAndDecodeString()
        {
            string[] urlStringArray = { "f", "fo", "foo", "foob", "fooba", "foobar" };
            // Expected values are standard Base64 with the trailing '=' padding removed. For
            // example, "f" is "Zg==" and becomes "Zg", while "foo" needs no padding and stays
            // "Zm9v".
            string[] urlStringsExpectedArray = { "Zg", "Zm8", "Zm9v", "Zm9vYg", "Zm9vYmE", "Zm9vYmFy" };

            // The bound of 6 must match the length of both arrays, or the loop skips cases or
            // throws IndexOutOfRangeException.
            for(int i = 0; i < 6; i++)
            {
                AssertEncodingAndDecodingOfUrlString(urlStringArray[i], urlStringsExpectedArray[i]);
            }
        }

        private void AssertEncodingAndDecodingOfUrlString(string PlainValue, string ExpectedValue)
        {
            string EncodedValue = Base64UrlSteps.Base64UrlEncode(PlainValue);
            FrameworkUnitTestAssertion.Assert(EncodedValue == ExpectedValue, "Fail: Encoded string incorrecty encoded.");
            FrameworkUnitTestAssertion.Assert(!EncodedValue.Contains("+"), "Fail: Encoded string has bad char '+'");
            FrameworkUnitTestAssertion.Assert(!EncodedValue.Contains("/"), "Fail: Encoded string has bad char '/'");
            FrameworkUnitTestAssertion.Assert(!EncodedValue.Contains("="), "Fail: Encoded string has bad char '='");
            // The encoded value must decode back to the plain input, so the decoder has to accept
            // text with no padding.
            EncodedValue = Base64UrlSteps.Base64UrlDecode(EncodedValue);
            FrameworkUnitTestAssertion.Assert(EncodedValue == PlainValue, "Fail: Decoded string incorrectly decoded");
        }
    }
}
