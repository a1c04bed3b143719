/*
 * Runs ApplyXSLTStylesheetStep on a small XML document and stylesheet. The step is given its
 * inputs either as strings or as UTF-8 FileData, and the tests check that both give the same
 * output. Two helpers build a StepStartData with the step's two named inputs, run the step and
 * read back its first output. The failure tests expect a BusinessRuleException from the string
 * form and from the file form, for null, malformed XML or malformed XSLT input.
 */
using System.Text;
using TorveNor;
using TorveNor.Data.DataTypes;
using TorveNor.Design.Flow;
using TorveNor.Design.Flow.CoreSteps.XML;
using TorveNor.Design.Flow.Mapping;
using TorveNor.Utilities.FrameworkUnitTests;

namespace JaltaTec.UnitTests.Tests.Design.Flow.CoreSteps
{
    [FrameworkUnitTestCategory("Flow Steps")]
    public class XsltTransformStepTests : IUnitTest
    {
        /// <summary>
        /// The source document: the stylesheet puts the greeting into an H1 and the greeter into a
        /// DIV.
        /// </summary>
        internal static string XML = @"<?xml version=""1.0""?><?xml-stylesheet type=""text/xsl"" href=""hello.xsl""?><hello-world>   <greeter>An XSLT Programmer</greeter>   <greeting>Hello, World!</greeting></hello-world>";
        internal static string XSLT = @"<?xml version=""1.0""?><xsl:stylesheet xmlns:xsl=""http://www.w3.org/1999/XSL/Transform"" version=""1.0"">  <xsl:template match=""/hello-world"">    <HTML>      <HEAD>        <TITLE></TITLE>      </HEAD>      <BODY>        <H1>          <xsl:value-of select=""greeting""/>        </H1>        <xsl:apply-templates select=""greeter""/>      </BODY>    </HTML>  </xsl:template>  <xsl:template match=""greeter"">    <DIV>from <I><xsl:value-of select="".""/></I></DIV>  </xsl:template></xsl:stylesheet>";

        /// <summary>
        /// Neither bad fixture is well-formed markup, so parsing must fail.
        /// </summary>
        internal static string BadXML = ("stuff in brackets<><><><");
        internal static string BadXSLT = ("add stuff inside some brackets<><><>");

        /// <summary>
        /// Each property read builds a new FileData from the UTF-8 bytes of its string fixture.
        /// </summary>
        internal static FileData XmlFileData { get { return new FileData("xml.xml", Encoding.UTF8.GetBytes(XML)); } }
        internal static FileData XsltFileData { get { return new FileData("xslt.xslt", Encoding.UTF8.GetBytes(XSLT)); } }
        internal static FileData BadXmlFileData { get { return new FileData("xml.xml", Encoding.UTF8.GetBytes(BadXML)); } }
        internal static FileData BadXsltFileData { get { return new FileData("xslt.xslt", Encoding.UTF8.GetBytes(BadXSLT)); } }

        /// <summary>
        /// The keys "XML Doc To Modify" and "XSLT Stylesheet" must match the step's input names
        /// exactly. The result is the first output pair cast with as, so a non-string output comes
        /// back as null rather than throwing.
        /// </summary>
        internal string ApplyXsltStylesheetFromFile(FileData xml, FileData xslt)
        {
            var s = new ApplyXSLTStylesheetStep()
            { TakeFilesAsInput = true, OutputMustBeValidXml = true };
            StepStartData d = new StepStartData();
            d.Data["XML Doc To Modify"] = xml;
            d.Data["XSLT Stylesheet"] = xslt;
            var r = s.Run(d);
            return r.ToDataPairs()[0].OutputValue as string;
        }

        /// <summary>
        /// Same as the file helper, but with TakeFilesAsInput false so the step takes the raw
        /// strings.
        /// </summary>
        internal string ApplyXsltStylesheet(string xml, string xslt)
        {
            var s = new ApplyXSLTStylesheetStep()
            { TakeFilesAsInput = false, OutputMustBeValidXml = true };
            StepStartData d = new StepStartData();
            d.Data["XML Doc To Modify"] = xml;
            d.Data["XSLT Stylesheet"] = xslt;
            var r = s.Run(d);
            return r.ToDataPairs()[0].OutputValue as string;
        }

        /// <summary>
        /// The test passes only if both calls throw BusinessRuleException. If the first call
        /// returns, control skips the inner try and reaches AssertAlways. Any other exception type
        /// escapes and fails the test.
        /// </summary>
        public void NullStringInputsAreIllegal()
        {
            try
            {
                ApplyXsltStylesheet(null, XSLT);
            }
            catch (BusinessRuleException e)
            {
                try
                {
                    ApplyXsltStylesheet(XML, null);
                }
                catch (BusinessRuleException e2)
                {
                    return;
                }
            }
            // Reached only when one of the two calls returned instead of throwing.
            FrameworkUnitTestAssertion.AssertAlways("Expected BusinessRuleException for bad inputs");
        }

        public void NullFileDataInputsAreIllegal()
        {
            try
            {
                ApplyXsltStylesheetFromFile(null, XsltFileData);
            }
            catch (BusinessRuleException e)
            {
                try
                {
                    ApplyXsltStylesheetFromFile(XmlFileData, null);
                }
                catch (BusinessRuleException e2)
                {
                    return;
                }
            }
            FrameworkUnitTestAssertion.AssertAlways("Expected BusinessRuleException for bad inputs");
        }

        /// <summary>
        /// The string path is tried first; the file path runs only if the string path threw as
        /// expected.
        /// </summary>
        public void TestInvalidXml()
        {
            try
            {
                ApplyXsltStylesheet(BadXML, XSLT);
            }
            catch (BusinessRuleException e)
            {
                try
                {
                    ApplyXsltStylesheetFromFile(BadXmlFileData, XsltFileData);
                }
                catch (BusinessRuleException e2)
                {
                    return;
                }
            }
            FrameworkUnitTestAssertion.AssertAlways("Expected BusinessRuleException for bad inputs");
        }

        /// <summary>
        /// The same nested pattern as TestInvalidXml, but here the XML is valid and the stylesheet
        /// is malformed.
        /// </summary>
        public void TestInvalidXslt()
        {
            try
            {
                ApplyXsltStylesheet(XML, BadXSLT);
            }
            catch (BusinessRuleException e)
            {
                try
                {
                    ApplyXsltStylesheetFromFile(XmlFileData, BadXsltFileData);
                }
                catch (BusinessRuleException e2)
                {
                    return;
                }
            }
            FrameworkUnitTestAssertion.AssertAlways("Expected BusinessRuleException for bad inputs");
        }

        public void TestNormalOperation()
        {
            var output = ApplyXsltStylesheet(XML, XSLT);
            var outputFile = ApplyXsltStylesheetFromFile(XmlFileData, XsltFileData);
            // Both paths must produce the same text, including the utf-16 declaration and the
            // self-closed TITLE. This shows that the file path decodes its bytes to the same
            // result as the string path.
            FrameworkUnitTestAssertion.Assert(output == "<?xml version=\"1.0\" encoding=\"utf-16\"?><HTML><HEAD><TITLE /></HEAD><BODY><H1>Hello, World!</H1><DIV>from <I>An XSLT Programmer</I></DIV></BODY></HTML>",
                "Final xml doc was not as expected (string version).");
            FrameworkUnitTestAssertion.Assert(outputFile == "<?xml version=\"1.0\" encoding=\"utf-16\"?><HTML><HEAD><TITLE /></HEAD><BODY><H1>Hello, World!</H1><DIV>from <I>An XSLT Programmer</I></DIV></BODY></HTML>",
                "Final xml doc was not as expected (filedata version).");
        }
    }
}
