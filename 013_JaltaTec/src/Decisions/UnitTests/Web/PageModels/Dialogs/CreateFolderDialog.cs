/*
 * Page model for the folder-creation dialog in Selenium UI tests. It finds the name field, an "at
 * root" option and the create button inside the dialog's content element. It also wraps them as
 * properties and assertion helpers. Each property repeats its element lookup on every access, so
 * nothing found earlier is reused. Validation checks go through the inherited Validation helper,
 * which is pointed at the name label via ValidationContainer.
 */
using TorveNor.Utilities.FrameworkUnitTests;
using OpenQA.Selenium;
using System;
using JaltaTec.UnitTests.Web;
using JaltaTec.UnitTests.Web.Extenders;
using JaltaTec.UnitTests.Web.PageModels.Dialogs;
using JaltaTec.UnitTests.Web.PageModels.PropertyGrid;

namespace Decisions.UnitTests.Web.PageModels.Dialogs {
  public class CreateFolderDialog : Dialog {

    /// <summary>
    /// The title defaults to "Create Folder". The content selector and the two flags go unchanged
    /// to the base Dialog.
    /// </summary>
    public CreateFolderDialog(BasePage page, string dialogTitle = "Create Folder") : base(page, dialogTitle,
      ".dpc-either-or-dialog__content", true, true) {
    }

    /// <summary>
    /// Validation messages are searched for under the name label, not the whole dialog.
    /// </summary>
    protected override IWebElement ValidationContainer { get { return NameContainer; } }

    private IWebElement Container { get { return ContainerElement.FindElementSafe(By.ClassName("dp-create-folder")); } }
    private IWebElement NameContainer { get { return Container.FindElementSafe(By.ClassName("dpc-field-label")); } }
    private IWebElement NameField { get { return this.Container.FindElementSafe(By.ClassName("dp-create-folder__text-field")); } }
    /// <summary>
    /// IsAtRootPresent treats a null result here as the option being absent.
    /// </summary>
    private IWebElement IsRootContainer { get { return this.Container.FindElementSafe(By.CssSelector("[id*='at-root-option-']"));  } }

    public BasePropertyGrid PropertyGrid { get { return new BasePropertyGrid((BasePage)this, Container); } }

    public string Name {
      get { return NameField.GetAttribute("value"); }
      // Clearing first makes the new text replace the current value instead of being appended to
      // it.
      set {
        NameField.Clear();
        NameField.SendKeys(value);
      }
    }

    public void AssertIsNameFieldDisplayed(int timeout = 5) {
      bool result = false;
      // The lambda stores each check in result, so the assertion sees the last evaluated value
      // whether the wait succeeded or timed out. The null test runs before Displayed is read.
      WaitUntil(() => result = this.NameField != null && this.NameField.Displayed, TimeSpan.FromSeconds(timeout));
      FrameworkUnitTestAssertion.Assert(result, "Fail: Name field is not displayed on the 'Create Folder' dialog.");
    }

    public bool AddToRoot {
      get { return GetIsRootValue(); }
      set {
        // A click toggles the option, so it is clicked only when the current state differs. For
        // example, setting true while already selected does nothing.
        if (GetIsRootValue() == value) return;
        IsRootContainer.Click();
      }
    }

    private bool GetIsRootValue() {
      return IsRootContainer.Selected;
    }

    public bool IsAtRootPresent { get { return IsRootContainer != null; } }

    public void ClickOnCreateButton() {
      WaitUntilSpinnerGone();
      ContainerElement.FindElementSafe(By.ClassName("dp-button")).ActionClick();
    }

    public void AssertValidationWithMessage(string validationMessage, string failMessage = null) {
      bool hasValidation = false;
      if (failMessage == null) {
        failMessage = "Fail: Validation message on Folder Name textbox does not matched";
      }
      // Each pass checks for the message for up to 1 second. On a miss it hovers over the root
      // option before the next pass. The whole wait is capped at 10 seconds.
      WaitUntil(() => {
        hasValidation = Validation.HasValidationWithMessage(validationMessage, TimeSpan.FromSeconds(1));
        if (hasValidation == true) {
          return hasValidation;
        }
        else {
          IsRootContainer.Hover();
          return hasValidation;
        }
      }, TimeSpan.FromSeconds(10));
      FrameworkUnitTestAssertion.Assert(hasValidation == true, failMessage + ", Expected: " + validationMessage);
    }

    public bool WaitUntillAllValidationGone() {
       return Validation.WaitUntilAllValidationsGone(5);
    }
  }
}
