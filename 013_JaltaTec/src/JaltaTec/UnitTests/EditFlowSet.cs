/*
 * Logs in, opens the Rule/Flow Set view and drives its Setup Rule Set property grid in the
 * browser. It finds the primary and secondary action bars and clicks the Setup Rule Set action. It
 * then switches the Rule Set Type radio list to Template w/ Instances and then to Instance, and
 * saves. Each radio change is checked through CheckRadioButtonIsSelectedOrNot, and the test ends
 * by polling until no .PropertyGrid element is left in the page.
 */
using NUnit.Framework;
using OpenQA.Selenium;
using OpenQA.Selenium.Remote;
using OpenQA.Selenium.Support.UI;
using System;
using JaltaTec.UnitTests.Web;
using JaltaTec.UnitTests.Web.Extenders;
using JaltaTec.UnitTests.Web.PageModels;
using TorveNor.Utilities.FrameworkUnitTests;

namespace JaltaTec.UnitTests
{
    /// <summary>
    /// Checks that the Setup Rule Set property grid dialog closes after its settings are saved.
    /// </summary>
    [TestFixture]
    public class EditFlowSet : BaseUnitTest
    {
        //STORY : DPP-10113
        [Test]
        public void IsEditFlowSetDialogClosingAfterSavingData()
        {
            WebTestRunner.LoginUserAndRunTest(driver =>
            {
                var webDriverWait =
                    new WebDriverWait(driver, TimeSpan.FromSeconds(60));
                var homePage = new HomePage(driver, "c51b0a67-3764-414a-970c-f11f1d80f196", "Rule/Flow Set View");

                // The :visible suffix is a jQuery pseudo-selector rather than standard CSS, so
                // only a displayed primary action bar counts.
                var primaryActions = webDriverWait.GetElementByCssSelector(".ActionsPrimary:visible");
                FrameworkUnitTestAssertion.AssertNotNull(primaryActions, "Primary actions element not found");

                var secondaryActions = 
                    webDriverWait
                        .UntilWithoutTimeout(s=>s.FindElement(By.ClassName("ActionsSecondary")));

                FrameworkUnitTestAssertion.AssertNotNull(secondaryActions, "Secondary actions element not found");

                // The action is searched only inside the secondary bar, passed as arguments[0],
                // and must equal 'Setup Rule Set' exactly after trimming its inner HTML. When
                // nothing matches, [0] is undefined, the script yields null and the cast keeps it
                // null, which the assertion reports.
                var setupRuleSetElement =
                    driver.ExecuteScript("return $(arguments[0]).find('.Action-text-center')" +
                                         ".filter(function(){{return $.trim($(this).html())=='Setup Rule Set'}})[0]",
                                         secondaryActions)
                        as IWebElement;
                FrameworkUnitTestAssertion.AssertNotNull(setupRuleSetElement, "Setup Rule Set actions element not found");
                setupRuleSetElement.Click();

                var propertyGrid = webDriverWait
                        .UntilWithoutTimeout(s => s.FindElement(By.ClassName("PropertyGrid")));
                FrameworkUnitTestAssertion.AssertNotNull(propertyGrid, "propertyGrid element not found");

                // The row is located by its data-label attribute, and the editor and option
                // lookups below search inside that row, so options of other grid fields are never
                // picked up.
                var ruleSetTypeRow = webDriverWait.GetElementByCssSelector(".field-container[data-label='Rule Set Type']");
                FrameworkUnitTestAssertion.AssertNotNull(ruleSetTypeRow, "propertyGrid Row(Rule Set Type) element not found");

                var ruleSetTypeEditor = webDriverWait.GetElementByCssSelector(ruleSetTypeRow, ".radiolist-editor");
                FrameworkUnitTestAssertion.AssertNotNull(ruleSetTypeEditor, "propertyGrid editor for Style element not found");

                var templeteWithInstanceRadioElement = webDriverWait.GetElementByCssSelector(ruleSetTypeEditor, ".radiobox span:contains('Template w/ Instances')");
                FrameworkUnitTestAssertion.AssertNotNull(templeteWithInstanceRadioElement, "propertyGrid radioElement for Template W/ Instances-Rule Set Type not found");
                ((IJavaScriptExecutor)driver).ExecuteScript("arguments[0].scrollIntoView()", templeteWithInstanceRadioElement);
                templeteWithInstanceRadioElement.Click();

                CheckRadioButtonIsSelectedOrNot(webDriverWait, driver, "Template w/ Instances");

                // This lookup uses exact equality of the trimmed span text rather than :contains,
                // because a substring match for 'Instance' would also hit the 'Template w/
                // Instances' label.
                var instanceRadioElement = webDriverWait.UntilWithoutTimeout(d => (d as IJavaScriptExecutor)?.ExecuteScript("return $('div.radiobox span').filter(function(){return $.trim($(this).html())=='Instance'})[0]")) as IWebElement;
                FrameworkUnitTestAssertion.AssertNotNull(instanceRadioElement, "propertyGrid radioElement for Instance-Rule Set Type not found");
                ((IJavaScriptExecutor)driver).ExecuteScript("arguments[0].scrollIntoView()", instanceRadioElement);
                instanceRadioElement.Click();

                CheckRadioButtonIsSelectedOrNot(webDriverWait, driver, "Instance");
                
                // [id^='btnSave_'] matches a button whose id begins with btnSave_, limited to the
                // dialog button pane.
                var okDialogActionButton = webDriverWait.GetElementByCssSelector(".dp-dialog-buttonpane [id^='btnSave_']");

                FrameworkUnitTestAssertion.AssertNotNull(okDialogActionButton, "okButton not found");
                okDialogActionButton.Click();

                //PropertyGrid editor sets Attribute data in the Aspx.cs page with some timeout, so wait until 
                // property editor dialog is closed 
               var isEditorDialogClosed = webDriverWait.UntilWithoutTimeout(d => {
                    // Returning null keeps the wait polling while jQuery still counts a
                    // .PropertyGrid element. A count of 0 returns a non-null marker that ends the
                    // wait: counts 1, 1, 0 give two more polls and then 'dialog closed'.
                    if (d is IJavaScriptExecutor)
                    {
                        var JS = driver.ExecuteScript("return $('.PropertyGrid').length");

                        if (Convert.ToInt32(JS) > 0)
                        {
                            return null;
                        }
                        return "dialog closed";
                    }
                    return null;
                });
                
                FrameworkUnitTestAssertion.AssertNotNull(isEditorDialogClosed, "Fail : PropertyGrid dialog not closed.");
            }, assertFailOnJsError:true);
        }

        #region Private Methods
        /// <summary>
        /// Polls until the script path reaches the jQuery click of the named option, then asserts
        /// that the wait returned a value. At both call sites, driver is the same session that
        /// webDriverWait wraps.
        /// </summary>
        private void CheckRadioButtonIsSelectedOrNot(WebDriverWait webDriverWait, RemoteWebDriver driver, string ruleSetType)
        {
            var isRadioSelected = webDriverWait.UntilWithoutTimeout(d => {
                if (d is IJavaScriptExecutor)
                {
                    // For 'Instance' the query counts active spans matching :contains('Instance')
                    // in the Rule Set Type row. The value sits inside single quotes, so it must
                    // not contain one.
                    var JS = driver.ExecuteScript($"return $(\".field-container[data-label='Rule Set Type'] .radiolist-editor .radiobox .active span:contains('{ruleSetType}')\").length");

                    if (Convert.ToInt32(JS) < 0)
                    {
                        return null;
                    }

                    // Every span in the radio list whose text contains ruleSetType is clicked
                    // through jQuery. The non-null 'closed' marker then ends the wait.
                    driver.ExecuteScript($"$(\".field-container[data-label='Rule Set Type'] .radiolist-editor .radiobox span:contains('{ruleSetType}')\").click()");
                    return "closed";
                    
                }
                return null;
            }); 

            FrameworkUnitTestAssertion.AssertNotNull(isRadioSelected, string.Format("Fail : {0}",
                                        $"{ruleSetType} radio button is not selected or unable to click on the radio button."));  
        }
        #endregion
    }
}
