/*
 * Logs in, opens the EntityScrollerPage view and waits for its spinners. It then polls until a
 * div.entityScroller exists and checks that the scroller holds at least one paragraph.
 */
using System;
using NUnit.Framework;

using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Design.Properties;
using TorveNor;
using TorveNor.Data;
using TorveNor.ServiceLayer.Actions;
using TorveNor.Utilities.FrameworkUnitTests;

using OpenQA.Selenium;
using OpenQA.Selenium.Interactions;
using OpenQA.Selenium.Remote;
using OpenQA.Selenium.Chrome;
using OpenQA.Selenium.Firefox;
using OpenQA.Selenium.Support.UI;

using JaltaTec.UnitTests.Web.Extenders;
using JaltaTec.UnitTests.Web.PageModels.Dialogs;
using JaltaTec.UnitTests.Web.PageModels;
using JaltaTec.UnitTests.Web.PageModels.Controls;

namespace JaltaTec.UnitTests.Web
{
    [FrameworkUnitTestCategory("Page Controls")]
    [TestFixture]
    class EntityScrollerWebTest : BaseUnitTest
    {
        [Test]

        public void EntityScrollerTest()
        {
            WebTestRunner.LoginUserAndRunTest(driver =>
            {
                var webDriverWait =
                    new WebDriverWait(driver, TimeSpan.FromSeconds(60));
                var homePage = new HomePage(driver, "231bdcf3-ac43-11e4-a67b-902b34399dbf", "EntityScrollerPage");
                homePage.WaitForPortalSpinner();
                homePage.WaitUntilSpinnerGone();
                // Returning null keeps the wait polling while jQuery counts zero
                // div.entityScroller elements. Any count above zero returns the 'loaded' marker.
                var divFound = webDriverWait.UntilWithoutTimeout(d => {
                    if (d is IJavaScriptExecutor)
                    {
                        var JS = driver.ExecuteScript("return $('div.entityScroller').length");

                        if(Convert.ToInt32(JS) == 0)
                        {
                            return null;
                        }

                        return "loaded";

                    }
                    return null;
                });

               FrameworkUnitTestAssertion.AssertNotNull(divFound, "Entities for EntityScroller is not loaded correctly.");

                // Counted once, with no polling: a scroller div with no p descendants passes the
                // wait above but fails here with Actual:0.
                var divStyle = driver.ExecuteScript("return $('div.entityScroller p').length");

                FrameworkUnitTestAssertion.Assert(Convert.ToInt32(divStyle) > 0,
                                    $"Entities for EntityScroller is not loaded correctly." +
                                    $"Expected>'0', Actual:{Convert.ToInt32(divStyle)}");

            }, assertFailOnJsError:true);
        }

        
    }
}
