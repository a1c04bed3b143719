/*
 * Static helpers for form-layout tests. The canvas checks read the computed pixel left and top of
 * a label and of the section right after it, then compare them with expected offsets. The grid
 * checks look for the next control in the label's own table row or in the row after it. Two
 * further methods query configuration storage for an entity id by name and for the control list of
 * a form. All storage calls share one static user context, created by logging in when the class is
 * first used.
 */
using System;
using System.Linq;
using TorveNor.ComponentData;
using TorveNor.ServiceLayer.Services.ConfigurationStorage;
using TorveNor.Utilities.FrameworkUnitTests;
using OpenQA.Selenium;
using OpenQA.Selenium.Remote;
using JaltaTec.UnitTests.Tests.Utilities;
using JaltaTec.UnitTests.Web.Extenders;
using NorbeTix.UI.Forms;
using TorveNor.ServiceLayer.Utilities;

namespace JaltaTec.UnitTests.Web.PageModels.Controls
{
    public class DataFormHelper
    {
        /// <summary>
        /// This runs once, on first use of the class; if the login throws, the type initializer
        /// fails and every later use of the class throws TypeInitializationException.
        /// </summary>
        private static SessionUserContext userContext = Helpers.LoginAndGetSessionUserContext();

        public static void AssertIsLabelAlignedToLeftOnCanvas(RemoteWebDriver driver, SilverLabel label, int paddingLeft)
        {
            var labelElement = WebTestsHelper.GetWaitableDriver(driver).GetElementByCssSelector($"[data-component-id='{label.ComponentId}']");
            // "+ section" is the adjacent-sibling selector, taken relative to the label, so the
            // control must come directly after the label in the markup.
            var controlElement = WebTestsHelper.GetWaitableDriver(driver).GetElementByCssSelector(labelElement, "+ section");
            var controlLeft = GetCssValue(controlElement, "left");
            // For example, a paddingLeft of 20 expects the control at left 170, and label and
            // control must share the same top.
            var labelexpLeft = paddingLeft + 150;

            var labelTop = GetCssValue(labelElement, "top");
            var controlTop = GetCssValue(controlElement, "top");
            var success = controlLeft == labelexpLeft && labelTop == controlTop;

            FrameworkUnitTestAssertion.Assert(success, "Fail: Label is not aligned to left on canvas.");
        }

        public static void AssertIsLabelAlignedToTopOnCanvas(RemoteWebDriver driver, SilverLabel label, int paddingLeft)
        {
            var labelElement = WebTestsHelper.GetWaitableDriver(driver).GetElementByCssSelector($"[data-component-id='{label.ComponentId}']");
            var controlElement = WebTestsHelper.GetWaitableDriver(driver).GetElementByCssSelector(labelElement, "+ section");
            var controlLeft = GetCssValue(controlElement, "left");
            var labelexpLeft = paddingLeft + 10;

            var labelTop = GetCssValue(labelElement, "top");
            var controlTop = GetCssValue(controlElement, "top");
            // For example, with paddingLeft 20, a label top of 30 and data-requested-height 20,
            // the control must be at left 30 and top 60.
            var labelexpTop = labelTop + Convert.ToInt32(labelElement.GetAttribute("data-requested-height")) + 10;

            var success = controlLeft == labelexpLeft && controlTop == labelexpTop;

            FrameworkUnitTestAssertion.Assert(success, "Fail: Label is not aligned to top on canvas.");
        }

        public static void AssertTopPaddingOnCanvas(RemoteWebDriver driver, BaseControl firstRowControl, int paddingTop)
        {
            var controlElement = WebTestsHelper.GetWaitableDriver(driver).GetElementByCssSelector($"[data-component-id='{firstRowControl.ComponentId}']");
            var top = GetCssValue(controlElement, "top");

            // Only the top offset of the given first-row control is checked; left is ignored.
            var success = top == paddingTop;
            FrameworkUnitTestAssertion.Assert(success, "Fail: Control is not aligned with given top padding.");
        }

        public static void AssertIsLabelAlignedToLeftOnGrid(RemoteWebDriver driver, SilverLabel label, BaseControl nextControl)
        {
            var labelElement = WebTestsHelper.GetWaitableDriver(driver).GetElementByCssSelector($"[data-component-id='{label.ComponentId}']");
            var trElement = labelElement.FindParent("tr");

            // The search is limited to the label's row, so a control in another row fails the
            // check.
            var nextCellControl = WebTestsHelper.GetWaitableDriver(driver).GetElementByCssSelector(trElement, $"[data-component-id='{nextControl.ComponentId}']");

            var success = nextCellControl != null; //Because the control will be appear in innerHTML after previous control label
            FrameworkUnitTestAssertion.Assert(success, "Fail: Label is not aligned to left on grid.");
        }

        public static void AssertIsLabelAlignedToTopOnGrid(RemoteWebDriver driver, SilverLabel label, BaseControl nextControl)
        {
            var labelElement = WebTestsHelper.GetWaitableDriver(driver).GetElementByCssSelector($"[data-component-id='{label.ComponentId}']");
            var trElement = labelElement.FindParent("tr");

            // "+ tr" picks the row directly after the label's row; the control must appear in that
            // row.
            var nextTrElement = WebTestsHelper.GetWaitableDriver(driver).GetElementByCssSelector(trElement, "+ tr");
            var nextCellControl = WebTestsHelper.GetWaitableDriver(driver).GetElementByCssSelector(nextTrElement, $"[data-component-id='{nextControl.ComponentId}']");

            var success = nextCellControl != null; //Because the control will be appear in innerHTML after previous control label
            FrameworkUnitTestAssertion.Assert(success, "Fail: Label is not aligned to top on grid.");
        }

        private static int GetCssValue(IWebElement element, string cssProperty)
        {
            // "12px" becomes 12; a fractional value such as "12.5px" or a keyword such as "auto"
            // makes Convert.ToInt32 throw FormatException.
            return Convert.ToInt32(element.GetCssValue(cssProperty).Replace("px", "").Trim());
        }

        public static string GetEntityIDByName(string folderId, string entityName)
        {
            ElementRegistration[] configurations = ConfigurationStorageService.Instance.FindConfigurationsInFolderByName(userContext, folderId, entityName);
            // When several configurations in the folder share the name, the first one returned is
            // used.
            return configurations.FirstOrDefault().GetEntityId();
        }

        public static string[] GetAllControlsOfTheForm(string formID)
        {
            // The form is read in three steps: its registration by id, the raw configuration bytes
            // for its ComponentRegistrationId, and then those bytes parsed into a FormSurface
            // whose controls are returned.
            ElementRegistration elementRegistration = ConfigurationStorageService.Instance.GetByID(userContext, formID);
            byte[] configurationData = ConfigurationStorageService.Instance.GetConfigurationData(userContext, elementRegistration.ComponentRegistrationId);
            FormSurface formSurface = FormSurfaceHelpers.ReadSurface(configurationData, elementRegistration.ComponentRegistrationId, false);
            return FormSurfaceHelpers.GetAllControls(formSurface);
        }
    }
}
