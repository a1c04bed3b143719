/*
 * Checks, in a browser driven through WebTestRunner, that display styling reaches controls placed
 * inside a user control list container on a test form. The test opens the form page by its ID and
 * finds the container. It then locates a number box, a text box and a label inside one row of the
 * container and asserts that each is loaded. Finally it compares their CSS properties against
 * expected strings through the controls' own assertion helpers, reading the label's styles only
 * after waiting for it to become visible.
 */
using System;
using JaltaTec.UnitTests.Web.PageModels.Controls;
using JaltaTec.UnitTests.Web.PageModels.Controls.UserControls;
using TorveNor.Utilities.FrameworkUnitTests;
using NUnit.Framework;

namespace JaltaTec.UnitTests.Web.PageModels.Tests.Form_Controls.UserControls
{
    [TestFixture]
    public partial class UserControlListContainerTest: BaseUnitTest
    {
        [Test]
        public void DisplayAttributeTest()
        {
            // All page work happens inside the callback given to WebTestRunner.RunTest, which
            // supplies the driver that every lookup and assertion below relies on.
            WebTestRunner.RunTest(driver =>
            {
                // Opening the page model by its form ID comes first because every component below
                // is resolved through this page model or through the container it returns.
                RunFlowPage pageModel = new(driver, "6ae908ce-ac18-11e8-9e88-902b34b80ee3");
                UserControlListContainer userControlListContainer =
                    pageModel.GetComponentByID<UserControlListContainer>("016f2c24-2bd9-405b-bc50-dec43232105d");
                // Container loading is asserted before searching inside it, so a missing container
                // fails here with a clear message instead of at a row lookup.
                FrameworkUnitTestAssertion.Assert(userControlListContainer.IsLoaded, "Fail: UserControlListContainer is not loaded on the form");
               
                // The trailing 1 picks which row of the container to search, and the failure
                // messages below call it the 2nd row.
                SilverNumberBox bandInGhzNumberbox=userControlListContainer.GetComponentByID<SilverNumberBox>("9d102769-683a-4f23-8346-910e2ee0a240", 1);
                SilverTextBox routerTypeTextbox=userControlListContainer.GetComponentByID<SilverTextBox>("f33d6008-d1c2-4e82-86ee-89727302dd83", 1);
                SilverLabel updatedLabelByDataFlowOnAutoRun=userControlListContainer.GetComponentByID<SilverLabel>("5180fed5-052c-4dc8-9911-85fd441c0a02", 1);
                SilverButton autoLoadButton=pageModel.GetComponentByID<SilverButton>("73f5d10e-8dbf-4f5c-8ccd-63a4f873b738");


                // Each control is checked for loading before its styles are read, so a later style
                // failure points at wrong styling rather than at an absent element.
                FrameworkUnitTestAssertion.Assert(bandInGhzNumberbox.IsLoaded, "Fail: SilverNumberBox as 'bandInGhzNumberbox' is not loaded on the 2nd row");
                FrameworkUnitTestAssertion.Assert(routerTypeTextbox.IsLoaded, "Fail: SilverTextBox as 'routerTypeTextbox' is not loaded on the 2nd row");
                FrameworkUnitTestAssertion.Assert(updatedLabelByDataFlowOnAutoRun.IsLoaded, "Fail: SilverLabel as 'updatedLabelByDataFlowOnAutoRun' is not loaded on the 2nd row");

                // Expected values are written in the form a browser reports for resolved styles,
                // with colors as rgba(...) strings and bold as the number 700.
                FrameworkUnitTestAssertion.Assert(routerTypeTextbox.HasFontFamily("Arial"), "Fail : 'Arial'Font family does not matched on textbox.");
                routerTypeTextbox.AssertTextInputStyle("font-size", "13px", "Font size does not matched.");
                routerTypeTextbox.AssertTextInputStyle("font-style", "italic", "Font style does not matched.");
                routerTypeTextbox.AssertTextInputStyle("font-weight", "700", "Font weight does not matched.");
                routerTypeTextbox.AssertTextInputStyle("text-decoration", "underline", "Text decoration does not matched.");
                routerTypeTextbox.AssertTextInputStyle("color", "rgba(255, 0, 0, 1)", "Color value does not matched.");
                
                // All four border sides are asserted separately because the left side differs from
                // the other three, with a 2px green border against 5px grey on the top, right and
                // bottom.
                bandInGhzNumberbox.AssertTextInputStyle("border-top-width", "5px", "Border top width on numberbox labelled as 'Number Box With Style Applied By Css Document' does not matched.");
                bandInGhzNumberbox.AssertTextInputStyle("border-top-style", "solid", "Border top style on numberbox labelled as 'Number Box With Style Applied By Css Document' does not matched.");
                bandInGhzNumberbox.AssertTextInputStyle("border-top-color", "rgba(204, 204, 204, 1)", "Border top color on numberbox labelled as 'Number Box With Style Applied By Css Document' does not matched.");
                
                bandInGhzNumberbox.AssertTextInputStyle("border-right-width", "5px", "Border right width on numberbox labelled as 'Number Box With Style Applied By Css Document' does not matched.");
                bandInGhzNumberbox.AssertTextInputStyle("border-right-style", "solid", "Border right style on numberbox labelled as 'Number Box With Style Applied By Css Document' does not matched.");
                bandInGhzNumberbox.AssertTextInputStyle("border-right-color", "rgba(204, 204, 204, 1)", "Border right color on numberbox labelled as 'Number Box With Style Applied By Css Document' does not matched.");
                
                bandInGhzNumberbox.AssertTextInputStyle("border-bottom-width", "5px", "Border bottom width on numberbox labelled as 'Number Box With Style Applied By Css Document' does not matched.");
                bandInGhzNumberbox.AssertTextInputStyle("border-bottom-style", "solid", "Border bottom style on numberbox labelled as 'Number Box With Style Applied By Css Document' does not matched.");
                bandInGhzNumberbox.AssertTextInputStyle("border-bottom-color", "rgba(204, 204, 204, 1)", "Border bottom color on numberbox labelled as 'Number Box With Style Applied By Css Document' does not matched.");
                
                bandInGhzNumberbox.AssertTextInputStyle("border-left-width", "2px", "Border left width on numberbox labelled as 'Number Box With Style Applied By Css Document' does not matched.");
                bandInGhzNumberbox.AssertTextInputStyle("border-left-style", "solid", "Border left style on numberbox labelled as 'Number Box With Style Applied By Css Document' does not matched.");
                bandInGhzNumberbox.AssertTextInputStyle("border-left-color", "rgba(0, 128, 0, 1)", "Border left color on numberbox labelled as 'Number Box With Style Applied By Css Document' does not matched.");
                
                bandInGhzNumberbox.AssertTextInputStyle("background-color", "rgba(122, 237, 199, 1)", "Background color on numberbox labelled as 'Number Box With Style Applied By Css Document' does not matched.");
                // The label is awaited for up to five seconds before any of its styles are read,
                // so a label that appears late fails on visibility rather than on its font checks.
                FrameworkUnitTestAssertion.Assert(updatedLabelByDataFlowOnAutoRun.IsVisibleWithWait(TimeSpan.FromSeconds(5)), "Fail : updatedLabelByDataFlowOnAutoRun is not visible in 5 second");

                FrameworkUnitTestAssertion.Assert(updatedLabelByDataFlowOnAutoRun.HasFontFamily("Arial"), "Fail : 'Arial'Font family does not matched on silver label.");
                // The label goes through AssertLabelStyle instead of AssertTextInputStyle, and its
                // expected size, style and color differ from the text box, although both use Arial
                // at weight 700.
                updatedLabelByDataFlowOnAutoRun.AssertLabelStyle("font-size", "12px", "Font size does not matched.");
                updatedLabelByDataFlowOnAutoRun.AssertLabelStyle("font-style", "normal", "Font style does not matched.");
                updatedLabelByDataFlowOnAutoRun.AssertLabelStyle("font-weight", "700", "Font weight does not matched.");
                updatedLabelByDataFlowOnAutoRun.AssertLabelStyle("color", "rgba(64, 175, 255, 1)", "Color value does not matched.");


            });
        }
    }
}
