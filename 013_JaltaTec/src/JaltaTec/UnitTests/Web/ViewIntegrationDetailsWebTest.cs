/*
 * Declares string constants for a Selenium-based browser test class: two call labels, a login
 * identity and password, and three headings, so the same text is defined once.
 */
using OpenQA.Selenium;
using OpenQA.Selenium.Chrome;
using OpenQA.Selenium.Support.UI;

namespace JaltaTec.UnitTests.Web {
  public partial class ViewIntegrationDetailsWebTest : BaseUnitTest {
    private const string CALL_VIA_GET = "Call via GET";
    private const string CALL_VIA_POST = "Call via POST";
    private const string TEST_USER_ID = "test@testcompany.example";
    private const string TEST_PASSWORD = "admin";
    /// <summary>
    /// Each heading keeps its trailing colon exactly as written.
    /// </summary>
    private const string XML_INPUT_REPRESENTATION_TITLE = "XML Serialized Representation of Inputs:";
    private const string JSON_INPUT_REPRESENTATION_TITLE = "JSON Serialized Representation of Inputs:";
    private const string EXPECTED_OUTPUT_TEXT = "Expected Output:";
  }
}
