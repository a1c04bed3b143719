using JaltaTec.UnitTests.Tests.Utilities;
using JaltaTec.UnitTests.Web.PageModels;
using NUnit.Framework;
using OpenQA.Selenium;
using OpenQA.Selenium.Remote;
using System;
using System.Globalization;
using OpenQA.Selenium.Support.UI;
using TorveNor.Utilities.FrameworkUnitTests;
using JaltaTec.UnitTests.Web.Extenders;

namespace JaltaTec.UnitTests.Web.Page_Controls
{
    [FrameworkUnitTestCategory("Page Controls")]
    [TestFixture]
    public class TestCurrentTimeOnPage : BaseUnitTest
    {
        [Test]
        public void CurrentTimePageControlTest()
        {
            WebTestRunner.LoginUserAndRunTest((driver) =>
                                          {
                                              WebDriverWait waitableDriver = new WebDriverWait(driver, TimeSpan.FromSeconds(60));

                                              HomePage homePage = new HomePage(driver, "efed01ea-b460-11e5-892c-902b34cd2d01", "Current Time Page");

                                              IWebElement currentTimeDomElement = WebDriverExtender.GetElementByCssSelector(waitableDriver, "[data-component-id='54f226a1-f1c5-4d4d-8e7c-661785dfb4e1'] .CurrentTime:visible");
                                              FrameworkUnitTestAssertion.AssertNotNull(currentTimeDomElement, "Unable to find Current time control on the page.");

                                              //Verify whether, Run time on silver part control and Time value on UI is equal or not
                                              string lblTimeValue = currentTimeDomElement.Text;
                                              string currentUIDateTimeSimple = DateTime.Now.ToString("h:mm:ss tt");

                                              // Both times are reduced to "h:mm:ss tt" and parsed
                                              // onto the same day, so the difference ignores
                                              // dates; near midnight the values can fall on either
                                              // side of it.
                                              var timediff = DateTime.Parse(currentUIDateTimeSimple, CultureInfo.InvariantCulture).Subtract(DateTime.Parse(lblTimeValue, CultureInfo.InvariantCulture));
                                              int hours = timediff.Hours;
                                              // Despite its name this holds whole minutes, so the
                                              // check passes while the local clock is less than
                                              // two minutes ahead; a negative difference always
                                              // has minutes of zero or below and also passes.
                                              int seconds = timediff.Minutes;

                                              //Allow up to one minute between the page load and the local time
                                              FrameworkUnitTestAssertion.Assert(hours == 0 && seconds <= 1, string.Format("Time value does not matched on current time silverpart. Expected is '{0}' and actual is '{1}'.", currentUIDateTimeSimple, lblTimeValue));

                                              //Verify whether, Run time on silver part control and font size on UI is equal or not
                                              string lblTimeFontSize = currentTimeDomElement.GetCssValue("font-size");
                                              // Browsers report computed font size in pixels, so
                                              // the configured size is compared as "26px".
                                              FrameworkUnitTestAssertion.Assert(!string.IsNullOrEmpty(lblTimeFontSize) && lblTimeFontSize.Equals("26px"), string.Format("Font size on current time control is not applied correctly. Expected : '26px' and getting : {0}", lblTimeFontSize));

                                              // Verify whether, Run time on silver part control and font color on UI is equal or not
                                              string lblTimeFontColor = currentTimeDomElement.GetCssValue("color");
                                              // Computed colours may come back as rgb or rgba
                                              // depending on the browser, so the helper does the
                                              // comparison rather than a string match.
                                              bool isEqualToRedColor = WebElementHelper.AssertColorOfElement(lblTimeFontColor, "rgb(255, 0, 0)");

                                              FrameworkUnitTestAssertion.Assert(isEqualToRedColor, string.Format("Font Color on current time control is not applied correctly. Expected:'rgb(255, 0, 0)', but getting:{0}", lblTimeFontColor));

                                              //Verify whether, Run time on silver part control and font weight on UI is equal or not
                                              string lblTimeFontWeight = currentTimeDomElement.GetCssValue("font-weight");
                                              // Browsers report computed bold weight either as
                                              // "bold" or as the number "700", so both are
                                              // accepted.
                                              FrameworkUnitTestAssertion.Assert(!string.IsNullOrEmpty(lblTimeFontWeight) && (lblTimeFontWeight.Equals("bold") || lblTimeFontWeight.Equals("700")), string.Format("Font weight on current time control is not applied correctly. Expected : 'bold' and getting : {0}", lblTimeFontWeight));

                                              //Verify whether, Run time on silver part control and font family on UI is equal or not
                                              string lblTimeFontFamily = currentTimeDomElement.GetCssValue("font-family");
                                              // The computed family is a list, possibly quoted, so
                                              // only the presence of "Arial", ignoring case, is
                                              // required.
                                              FrameworkUnitTestAssertion.Assert(!string.IsNullOrEmpty(lblTimeFontFamily) && lblTimeFontFamily.IndexOf("Arial", StringComparison.OrdinalIgnoreCase) != -1, string.Format("Font family on current time control is not applied correctly. Expected : 'Arial' and getting : {0}", lblTimeFontFamily));

                                              //Verify whether, Run time on silver part control and font style on UI is equal or not
                                              string lblTimeFontStyle = currentTimeDomElement.GetCssValue("font-style");
                                              FrameworkUnitTestAssertion.Assert(!string.IsNullOrEmpty(lblTimeFontStyle) && lblTimeFontStyle.Equals("italic"), string.Format("Font style on current time control is not applied correctly. Expected : 'italic' and getting : {0}", lblTimeFontStyle));

                                              //Verify whether, Run time on silver part control and text decoration on UI is equal or not
                                              string lblTimeTextDecoration = (driver.ExecuteScript("return $(\".CurrentTime\")[0].style.textDecoration", currentTimeDomElement)) as string;
                                              FrameworkUnitTestAssertion.Assert(!string.IsNullOrEmpty(lblTimeTextDecoration) && lblTimeTextDecoration.Equals("underline"), string.Format("Text Decoration on current time control is not applied correctly. Expected : 'underline' and getting : {0}", lblTimeTextDecoration));

                                          });
        }
    }




}
