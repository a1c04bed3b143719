/*
 * Opens the View Integration page in the browser for either a page or a flow, checks that each
 * expected option control is on it, and hands the found elements back keyed by name. Both helpers
 * load a fixed URL, wait for the ViewIntegrationWrapper element, and then search only inside that
 * element. A missing control fails the test at its assertion, so the dictionary is only returned
 * once every lookup has succeeded. The flow variant also requires the setup section and an
 * auto-restart checkbox, and it skips the login and refer-by radio buttons that the page variant
 * checks. Callers read the elements back by the string keys added here.
 */
using JaltaTec.UnitTests.Tests.Utilities;
using JaltaTec.UnitTests.Web;
using JaltaTec.UnitTests.Web.Extenders;
using TorveNor.Utilities.FrameworkUnitTests;
using NUnit.Framework;
using OpenQA.Selenium;
using OpenQA.Selenium.Remote;
using OpenQA.Selenium.Safari;
using OpenQA.Selenium.Support.UI;
using System.Collections.Generic;

namespace JaltaTec.UnitTests.Web
{
    /// <summary>
    /// To test View Integration Window
    /// </summary>
    public partial class ViewIntegrationDetailsWebTest : BaseUnitTest
    {
        /// <summary>
        /// Loads the integration view for one fixed page (the PageId in the query string, with
        /// action=viewapi) and returns the display, size, location, option checkbox and Generate UI
        /// Code elements. Each key is added once, so Dictionary.Add never meets a duplicate key.
        /// Any missing control stops the test at its AssertNotNull before the dictionary is
        /// returned.
        /// </summary>
        private Dictionary<string, IWebElement> OpenIntegrationForPage(WebDriverWait waitableDriver, RemoteWebDriver driver)
        {
            // Filled step by step below, and returned to the caller only after all controls have
            // been found.
            Dictionary<string, IWebElement> webElementsInDialog = new Dictionary<string, IWebElement>();
            string baseUrl = Helpers.GetBaseUrl();

            // Navigate
            driver.Navigate().GoToUrl(baseUrl + "/Primary/H/?PageId=7917e362-3f08-4186-8772-9d2113ed5cca&action=viewapi");

            // Every later lookup is scoped to this wrapper element, so controls with the same ids
            // elsewhere on the page are never matched.
            IWebElement integrationPage = waitableDriver.UntilWithoutTimeout(d => d.FindElement(By.Id("ViewIntegrationWrapper")));
            FrameworkUnitTestAssertion.AssertNotNull(integrationPage, "View Integration Page not found.");

            // The login, Id and Path radio buttons are only checked for presence and are not added
            // to the returned dictionary, so callers cannot look them up by key.
            IWebElement loginOption = waitableDriver.GetElementByCssSelector(integrationPage, "#RunUrlCredential input[type='radio'][value='Login']", false);
            FrameworkUnitTestAssertion.AssertNotNull(loginOption, "Login radio button option not found.");

            IWebElement idOption = waitableDriver.GetElementByCssSelector(integrationPage, "#ApiReferBy input[type='radio'][value='Id']", false);
            FrameworkUnitTestAssertion.AssertNotNull(idOption, "Id radio button option not found.");

            IWebElement pathOption = waitableDriver.GetElementByCssSelector(integrationPage, "#ApiReferBy input[type='radio'][value='Path']", false);
            FrameworkUnitTestAssertion.AssertNotNull(pathOption, "Path radio button option not found.");

            // The four display types (Silverlight, HTML, Mobile, Tablet) share one radio group
            // under #RunUrlDisplayType and are told apart only by their value attribute.
            IWebElement silverlightDisplayOption = waitableDriver.GetElementByCssSelector(integrationPage, "#RunUrlDisplayType input[type='radio'][value='Silverlight']", false);
            FrameworkUnitTestAssertion.AssertNotNull(silverlightDisplayOption, "Silverlight Display radio button option not found.");
            // The key strings are the contract with the test methods, which fetch elements by
            // these exact names; OpenIntegrationForFlow uses the same keys so callers can treat
            // both results alike.
            webElementsInDialog.Add("SilverlightDisplayOption", silverlightDisplayOption);

            IWebElement htmlDisplayOption = waitableDriver.GetElementByCssSelector(integrationPage, "#RunUrlDisplayType input[type='radio'][value='HTML']", false);
            FrameworkUnitTestAssertion.AssertNotNull(htmlDisplayOption, "Html Display radio button option not found.");
            webElementsInDialog.Add("HtmlDisplayOption", htmlDisplayOption);

            IWebElement mobileDisplayOption = waitableDriver.GetElementByCssSelector(integrationPage, "#RunUrlDisplayType input[type='radio'][value='Mobile']", false);
            FrameworkUnitTestAssertion.AssertNotNull(mobileDisplayOption, "Mobile Display radio button option not found.");
            webElementsInDialog.Add("MobileDisplayOption", mobileDisplayOption);

            IWebElement tabletDisplayOption = waitableDriver.GetElementByCssSelector(integrationPage, "#RunUrlDisplayType input[type='radio'][value='Tablet']", false);
            FrameworkUnitTestAssertion.AssertNotNull(tabletDisplayOption, "Tablet Display radio button option not found.");
            webElementsInDialog.Add("TabletDisplayOption", tabletDisplayOption);

            // The Auto, Specify and Maximum size options are separate radios in the #Size group,
            // selected by value just like the display types.
            IWebElement autoSizeOptions = waitableDriver.GetElementByCssSelector(integrationPage, "#Size input[type='radio'][value='Auto']", false);
            FrameworkUnitTestAssertion.AssertNotNull(autoSizeOptions, "Auto Size radio button option not found.");
            webElementsInDialog.Add("AutoSizeOption", autoSizeOptions);

            IWebElement specifySizeOptions = waitableDriver.GetElementByCssSelector(integrationPage, "#Size input[type='radio'][value='Specify']", false);
            FrameworkUnitTestAssertion.AssertNotNull(specifySizeOptions, "Specify Size radio button option not found.");
            webElementsInDialog.Add("SpecifySizeOption", specifySizeOptions);

            IWebElement maximumSizeOptions = waitableDriver.GetElementByCssSelector(integrationPage, "#Size input[type='radio'][value='Maximum']", false);
            FrameworkUnitTestAssertion.AssertNotNull(maximumSizeOptions, "Maximum Size radio button option not found.");
            webElementsInDialog.Add("MaximumSizeOption", maximumSizeOptions);

            // Unlike the radio options, the location is a list box, found by its id nested under
            // #Location.
            IWebElement locationOptions = waitableDriver.GetElementByCssSelector(integrationPage, "#Location #listbox_locations", false);
            FrameworkUnitTestAssertion.AssertNotNull(locationOptions, "Location drop down option not found.");
            webElementsInDialog.Add("LocationOption", locationOptions);

            // The three option checkboxes under #div_Options are matched by their id attribute
            // rather than by value.
            IWebElement ShowBackgroundOption = waitableDriver.GetElementByCssSelector(integrationPage, "#div_Options input[type='checkbox'][id='Background']", false);
            FrameworkUnitTestAssertion.AssertNotNull(ShowBackgroundOption, "Show Background check box option not found.");
            webElementsInDialog.Add("ShowBackgroundOption", ShowBackgroundOption);

            IWebElement ShowSmallTopBarOption = waitableDriver.GetElementByCssSelector(integrationPage, "#div_Options input[type='checkbox'][id='ShowSmallTopBar']", false);
            FrameworkUnitTestAssertion.AssertNotNull(ShowSmallTopBarOption, "Show Small Top Bar check box option not found.");
            webElementsInDialog.Add("ShowSmallTopBarOption", ShowSmallTopBarOption);

            IWebElement ShowBoder = waitableDriver.GetElementByCssSelector(integrationPage, "#div_Options input[type='checkbox'][id='Border']", false);
            FrameworkUnitTestAssertion.AssertNotNull(ShowBoder, "Show Border check box option not found.");
            webElementsInDialog.Add("ShowBorderOption", ShowBoder);

            // The Generate UI Code button is looked up by Id from the wrapper through the wait
            // extension, not through the CSS selector helper used for the other controls.
            IWebElement generateUiCode = waitableDriver.UntilWithoutTimeout(d => integrationPage.FindElement(By.Id("generateUrl")));
            FrameworkUnitTestAssertion.AssertNotNull(generateUiCode, "Generate UI Code button not found.");
            webElementsInDialog.Add("GenerateUiCodeButton", generateUiCode);

            return webElementsInDialog;
        }

        /// <summary>
        /// Same as OpenIntegrationForPage, but it loads a flow (FlowId in the query string) and
        /// also returns the auto-restart checkbox under the key AutoRestartOption. The login and
        /// refer-by radios are not looked for here, as the inline comments note.
        /// </summary>
        private Dictionary<string, IWebElement> OpenIntegrationForFlow(WebDriverWait waitableDriver, RemoteWebDriver driver)
        {
            string baseUrl = Helpers.GetBaseUrl();
            Dictionary<string, IWebElement> webElementsInDialog = new Dictionary<string, IWebElement>();

            // Navigate
            driver.Navigate().GoToUrl(baseUrl + "/Primary/H/?FlowId=c6f4b4e6-f87a-11e4-8670-902b34b80ee3&action=viewapi");

            IWebElement integrationPage = waitableDriver.UntilWithoutTimeout(d => d.FindElement(By.Id("ViewIntegrationWrapper")));
            FrameworkUnitTestAssertion.AssertNotNull(integrationPage, "View Integration Page not found.");

            // The setup section must be present before the option lookups, but it is only checked
            // for presence and is not returned.
            IWebElement setupSection = waitableDriver.UntilWithoutTimeout(d => integrationPage.FindElement(By.Id("ConmmonSection")));
            FrameworkUnitTestAssertion.AssertNotNull(setupSection, "Setup section not found.");

            // No need to enable login.
            IWebElement silverlightDisplayOption = waitableDriver.GetElementByCssSelector(integrationPage, "#RunUrlDisplayType input[type='radio'][value='Silverlight']", false);
            FrameworkUnitTestAssertion.AssertNotNull(silverlightDisplayOption, "Silverlight Display radio button option not found.");
            webElementsInDialog.Add("SilverlightDisplayOption", silverlightDisplayOption);

            // No need to enable id.
            IWebElement htmlDisplayOption = waitableDriver.GetElementByCssSelector(integrationPage, "#RunUrlDisplayType input[type='radio'][value='HTML']", false);
            FrameworkUnitTestAssertion.AssertNotNull(htmlDisplayOption, "Html Display radio button option not found.");
            webElementsInDialog.Add("HtmlDisplayOption", htmlDisplayOption);

            IWebElement mobileDisplayOption = waitableDriver.GetElementByCssSelector(integrationPage, "#RunUrlDisplayType input[type='radio'][value='Mobile']", false);
            FrameworkUnitTestAssertion.AssertNotNull(mobileDisplayOption, "Mobile Display radio button option not found.");
            webElementsInDialog.Add("MobileDisplayOption", mobileDisplayOption);

            IWebElement tabletDisplayOption = waitableDriver.GetElementByCssSelector(integrationPage, "#RunUrlDisplayType input[type='radio'][value='Tablet']", false);
            FrameworkUnitTestAssertion.AssertNotNull(tabletDisplayOption, "Tablet Display radio button option not found.");
            webElementsInDialog.Add("TabletDisplayOption", tabletDisplayOption);

            IWebElement autoSizeOptions = waitableDriver.GetElementByCssSelector(integrationPage, "#Size input[type='radio'][value='Auto']", false);
            FrameworkUnitTestAssertion.AssertNotNull(autoSizeOptions, "Auto Size radio button option not found.");
            webElementsInDialog.Add("AutoSizeOption", autoSizeOptions);

            IWebElement specifySizeOptions = waitableDriver.GetElementByCssSelector(integrationPage, "#Size input[type='radio'][value='Specify']", false);
            FrameworkUnitTestAssertion.AssertNotNull(specifySizeOptions, "Specify Size radio button option not found.");
            webElementsInDialog.Add("SpecifySizeOption", specifySizeOptions);

            IWebElement maximumSizeOptions = waitableDriver.GetElementByCssSelector(integrationPage, "#Size input[type='radio'][value='Maximum']", false);
            FrameworkUnitTestAssertion.AssertNotNull(maximumSizeOptions, "Maximum Size radio button option not found.");
            webElementsInDialog.Add("MaximumSizeOption", maximumSizeOptions);

            IWebElement locationOptions = waitableDriver.GetElementByCssSelector(integrationPage, "#Location #listbox_locations", false);
            FrameworkUnitTestAssertion.AssertNotNull(locationOptions, "Location drop down option not found.");
            webElementsInDialog.Add("LocationOption", locationOptions);

            IWebElement ShowBackgroundOption = waitableDriver.GetElementByCssSelector(integrationPage, "#div_Options input[type='checkbox'][id='Background']", false);
            FrameworkUnitTestAssertion.AssertNotNull(ShowBackgroundOption, "Show Background check box option not found.");
            webElementsInDialog.Add("ShowBackgroundOption", ShowBackgroundOption);

            IWebElement ShowSmallTopBarOption = waitableDriver.GetElementByCssSelector(integrationPage, "#div_Options input[type='checkbox'][id='ShowSmallTopBar']", false);
            FrameworkUnitTestAssertion.AssertNotNull(ShowSmallTopBarOption, "Show Small Top Bar check box option not found.");
            webElementsInDialog.Add("ShowSmallTopBarOption", ShowSmallTopBarOption);

            IWebElement ShowBoder = waitableDriver.GetElementByCssSelector(integrationPage, "#div_Options input[type='checkbox'][id='Border']", false);
            FrameworkUnitTestAssertion.AssertNotNull(ShowBoder, "Show Border check box option not found.");
            webElementsInDialog.Add("ShowBorderOption", ShowBoder);

            IWebElement generateUiCode = waitableDriver.UntilWithoutTimeout(d => integrationPage.FindElement(By.Id("generateUrl")));
            FrameworkUnitTestAssertion.AssertNotNull(generateUiCode, "Generate UI Code button not found.");
            webElementsInDialog.Add("GenerateUiCodeButton", generateUiCode);

            // Only the flow view is expected to have this auto-restart checkbox; it is the one key
            // this dictionary has that the page variant's does not.
            IWebElement autoRestart = waitableDriver.GetElementByCssSelector(integrationPage, "#AutoRestart input[type='checkbox'][id='AutoRestartOnComplete']", false);
            FrameworkUnitTestAssertion.AssertNotNull(autoRestart, "Auto Restart check box option not found.");
            webElementsInDialog.Add("AutoRestartOption", autoRestart);

            return webElementsInDialog;
        }

        private string generatedUiCodeUrl = string.Empty;
    }
}
