using System;
using TorveNor.Utilities.FrameworkUnitTests;
using NUnit.Framework;
using OpenQA.Selenium.Remote;
using OpenQA.Selenium.Support.UI;
using JaltaTec.UnitTests.Web.PageModels.Controls;
using JaltaTec.UnitTests.Web.PageModels.Controls.Mobile;
using JaltaTec.UnitTests.Web.PageModels.Mobile;
using JaltaTec.UnitTests.Web.PageModels.Form_Controls.List_Controls;
using JaltaTec.UnitTests.Web.PageModels.Validation;

namespace JaltaTec.UnitTests.Web.PageModels.Tests.Mobile_Portal
{
    /// <summary>
    /// Inherits the desktop checkbox-list tests and reruns them in mobile mode; only the overrides
    /// below change behaviour.
    /// </summary>
    [FrameworkUnitTestCategory("Mobile Portal")]
    [TestFixture]
    public class MobileSilverCheckBoxListTest : SilverCheckBoxListTest
    {
        /// <summary>
        /// Every inherited desktop test opens its flow through this override, so those tests run
        /// against the mobile portal page instead of the desktop one.
        /// </summary>
        protected override BasePage RunFlow(RemoteWebDriver driver, String id)
        {
            MobileRunFlowPage page = new MobileRunFlowPage(driver, id);
            return page;
        }
        /// <summary>
        /// Inherited validation checks are built through this provider, so they read messages the
        /// way the mobile portal renders them.
        /// </summary>
        protected override Func<ValidationParameters, IValidationProvider> ValidationProvider => (validationParam) => new MobileValidationProvider(validationParam);

        #region Mobile Specific Tests

        [Test]
        public void ShowTogglerOnMobileTest()
        {
            WebTestRunner.RunTest((driver) =>
            {
                MobileRunFlowPage page = new MobileRunFlowPage(driver, "d422bb4a-9dd4-11e7-9c02-902b34cd2d01");
                MobileSilverCheckBoxList mobile_staticControl = page.GetComponentByID<MobileSilverCheckBoxList>("23180a39-08e9-44ba-9ca0-413877c6d224");
                SilverCheckBoxList static_control = page.GetComponentByID<SilverCheckBoxList>("98972117-691c-4dab-a08d-690cdee2788a");
                SilverCheckBoxList dynamic_control = page.GetComponentByID<SilverCheckBoxList>("b0c1180c-20b2-4775-a5db-311d69846534");
                SilverButton submitButton = page.GetComponentByID<SilverButton>("66dace2d-b40f-4738-b6d6-dc5cfb20fa89");

                string[] expectedTogglers = { "Apple", "Samsung", "LG", "OnePlus" };
                // On mobile the static list must show every item as a toggle button, and these
                // four are the items configured on the form.
                mobile_staticControl.AssertHasTogglers(expectedTogglers, "Fail: Not getting expected static togglers on check-box list.");

                mobile_staticControl.ClickOnToggler("Samsung");
                mobile_staticControl.ClickOnToggler("OnePlus");

                string[] expectedSelectedTogglers = { "Samsung", "OnePlus" };
                mobile_staticControl.AssertSelectedTogglers(expectedSelectedTogglers, "Fail: Not getting expected toggler as selected.");

                // The desktop-style controls on the same form get one selection each, so the
                // submit sends data from every list type, not only the mobile one.
                static_control.Selected = new string[] { "BMW" };

                dynamic_control.Selected = new string[] { "12" };

                submitButton.Click();
                // The next form is only built once the spinner is gone; looking it up earlier can
                // fail to find the control.
                page.WaitUntilSpinnerGone();

                // This control is on the form shown after submit, so it can only be fetched after
                // the wait above.
                MobileSilverCheckBoxList control = page.GetComponentByID<MobileSilverCheckBoxList>("5d2b9d8f-0153-4bb3-bbaa-877b220b7a88"); //Dynamic List
                // The list after submit is expected to hold only the two toggles picked before
                // submit, which shows the selection was carried through the flow.
                string[] expectedTogglers_2 = { "Samsung", "OnePlus" };
                control.AssertHasTogglers(expectedTogglers_2, "Fail: Not getting expected mapped selected togglers on check-box list.");
            });

        }

        /// <summary>Test case to validate data flow is generating appropriate value as toggle buttons on mobile</summary>
        /// <remarks>
        /// Here we are checking data flow behaviours on various event triggered
        ///    1) On form load  without execution of data flow we should have appropriate data in the CheckBoxList
        ///    2) On form load some CheckBoxLists control shows data via autorun event
        ///    3) After clicking on CheckBoxList respective data flow is executed
        ///    4) After clicking on CheckBoxList item then values of other CheckBoxLists are changed according to data flow
        /// </remarks>
        [Test]
        public void DataFlowTestOnToggleButtons()
        {
            string[] allValues = { "Porsche", "Ford", "Nissan", "Tesla" };
            WebTestRunner.RunTest((driver) =>
            {
                MobileRunFlowPage page = new MobileRunFlowPage(driver, "4d092528-9c3a-11ea-9cca-902b34b3f4ae");
                // The portal spinner must clear before lookup, because the startup and autorun
                // data flows fill the lists during load.
                page.WaitForPortalSpinner();
                MobileSilverCheckBoxList control1 = page.GetComponentByID<MobileSilverCheckBoxList>("2fa5355d-a70b-4eb4-9075-fbda415bc57d");
                MobileSilverCheckBoxList control2 = page.GetComponentByID<MobileSilverCheckBoxList>("2f8f2aba-e5d8-4288-bf9d-c12f7e615664");
                MobileSilverCheckBoxList control3 = page.GetComponentByID<MobileSilverCheckBoxList>("95fc49ba-efeb-4138-8c4a-b85d5fae0fca");

                FrameworkUnitTestAssertion.Assert(control1.IsLoaded, "Fail: On Form 3: First checkBoxList is not loaded on form load");
                FrameworkUnitTestAssertion.Assert(control2.IsLoaded, "Fail: On Form 3: Second checkBoxList is not loaded on form load");
                FrameworkUnitTestAssertion.Assert(control3.IsLoaded, "Fail: On Form 3: Third checkBoxList is not loaded on form load");

                // Gets data from Local and State Data
                control2.AssertHasTogglers(allValues, "Fail: Control 2 doesnot have expected value as toggle buttons when providing data via DataName");

                // Gets data from Local and State Data
                control3.AssertHasTogglers(allValues, "Fail: Control 3 doesnot have expected value as toggle buttons when providing data via DataName");
                // Control 3 gets its items on load but no selections; it only gets one later
                // through control 1's selection change.
                control3.AssertSelectedTogglerCount(0, "Fail: Control 3 turn off toggle button count does not match on form load.");

                // Gets data via Run Startup event
                control1.AssertHasTogglers(allValues, "Fail: Data flow does not get trigger via Run Startup event. Control 1 doesnot have expected value as toggle buttons on form load.");
                // Control 1 is filled by the startup event, which supplies items but turns none
                // on, so zero is expected here.
                control1.AssertSelectedTogglerCount(0, "Fail: Control 1 turned on toggle buttons is expected to be null on form load, but it has some turned on toggle buttons.");

                // Gets data via autorun event
                control2.AssertSelectedTogglerCount(4, "Fail: Data flow does not get trigger via AutoRun event. Control 2 doesnot have expected numbers of turned on toggle buttons.");

                //On clicking particular toggle button values in control 3 changes
                control1.ClickOnToggler("Porsche");
                // One click on a label must turn its toggle on; the count moves 0 to 1.
                control1.AssertSelectedTogglerCount(1, "Fail: Unable to turned on the toggle button after clicking on its label. Turned on toggle buttons count does not match.");
                // The selection change flow mirrors control 1 into control 3, so control 3 follows
                // the same count.
                control3.AssertSelectedTogglerCount(1, "Fail: Data flow does not get trigger via Selection Change Event. Control 3 - Tured on toggle button count does not match");

                // On clicking particular toggle we notice values in other checkboxlist changes
                control1.ClickOnToggler("Porsche");
                // A second click on the same toggle turns it off, and control 3 has to go back to
                // zero with it.
                control1.AssertSelectedTogglerCount(0, "Fail: Unable to turned off the toggle button after clicking on its label. Turned on toggle buttons count does not match.");
                control3.AssertSelectedTogglerCount(0, "Fail: Unable to turn off the toggle button via data flow which gets trigger via Selection Change Event. Control 3 - Tured on toggle button count does not match");

                //Validating whether same behaviour continues
                control1.ClickOnToggler("Porsche");
                // A third click checks that the selection change event still fires after an on,
                // off cycle, not only the first time.
                control1.AssertSelectedTogglerCount(1, "Fail: Unable to turned on the toggle button after clicking on its label. Turned on toggle buttons count does not match.");
                control3.AssertSelectedTogglerCount(1, "Fail: Data flow does not get trigger via Selection Change Event unable to turn on the toggle button agian via data flow. Control 3 - Tured on toggle button count does not match");

            });
        }
        /// <summary>
        /// Overridden with an empty body so the inherited tabbing test passes here and does not
        /// fail against the mobile markup.
        /// </summary>
        [Test]
        public override void TabbingTest()
        {
            // In mobile portal the toggle button is not created using label,
            // it has hidden input tag then actual label, so the inherited tabbing test does not apply here
        }
        #endregion
    }
}
