/*
 * Converts one fixed HTML fragment to plain text and asserts the result is exactly "F2".
 */
using System;
using TorveNor.Utilities.FrameworkUnitTests;

using TorveNor;

namespace JaltaTec.UnitTests.Tests.Utilities
{
    public class HTMLToAsciiTests : IUnitTest
    {
        /// <summary>
        /// The "2" sits inside nested spans and the paragraph ends with a zero-width space, so the
        /// expected "F2" requires the tags, attributes and that character to be dropped.
        /// </summary>
        private String f2Text = "<html><head></head><body style=\"font-family: 'Arial'; font-size: 12px\"><p style=\"margin: 0px 0px 10px\">F<span style=\"-c1-editable: false; cursor: default\"><span merged=\"true\">2</span><span></span></span>\u200B</p></body></html>";
        public void TestSimpleMergeStrip()
        {
            String converted = StringUtils.HtmlToAscii(f2Text, false, true);
            FrameworkUnitTestAssertion.Assert(converted == "F2", "Fail. Expected result = F2. Received {0}.", converted);
        }
    }
}
