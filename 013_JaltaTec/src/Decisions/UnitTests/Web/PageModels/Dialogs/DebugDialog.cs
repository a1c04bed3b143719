/*
 * Page model for the debugger window that can expand the start options, tick checkbox options by
 * their visible label and press start. StartDebugging opens the options panel only when at least
 * one extra option is requested. The UnitTestsRunnerPage is created on first use and reused for
 * the life of the dialog.
 */
using TorveNor.Utilities;
using OpenQA.Selenium;
using System;
using System.Linq;
using JaltaTec.UnitTests.Web;
using JaltaTec.UnitTests.Web.Designers;
using JaltaTec.UnitTests.Web.Extenders;
using JaltaTec.UnitTests.Web.PageModels.Dialogs;

namespace Decisions.UnitTests.Web.PageModels.Dialogs {
  public class DebugDialog : Dialog {

    private UnitTestsRunnerPage unitTestsRunner = null;
    /// <summary>
    /// The expected title is "Debugging: " followed by the entity name. The other constructor finds
    /// the window by its class selector alone.
    /// </summary>
    public DebugDialog(BasePage page, String entityName) : base(page, "Debugging: " + entityName, "#debugger-root", true, true) { }

    public DebugDialog(BasePage basePage) : base(basePage, ".debugger-window", true, true) { }

    public UnitTestsRunnerPage UnitTestsRunnerPage {
      get {
        if (unitTestsRunner == null)
          unitTestsRunner = new UnitTestsRunnerPage(this._driver);
        return unitTestsRunner;
      }
    }

    public void ExpandOptions() {
      var dropDown = ContainerElement.FindElementSafeWithWait(By.ClassName("dp-debugger-start-options__options-toggle"), 5);
      // The toggled class means the panel is already open, and clicking again would close it.
      if (!dropDown.HasClass("dp-debugger-start-options__options-toggle--toggled"))
        dropDown.Click();
    }

    private IWebElement[] AllOptions {
      get { return ContainerElement.FindElementsSafe(By.ClassName("dpc-checkbox__text")).ToArray(); }
    }

    private IWebElement GetOption(string option) {
      // The match is exact and case-sensitive. It returns null when no label matches, or the first
      // one when several share the text.
      return AllOptions.FirstOrDefault(a => a.Text.Equals(option));
    }

    public bool HasOption(string option) {
      var opt = GetOption(option);
      if (opt != null && opt.Displayed) return true;
      return false;
    }

    public void StartDebugging(DebugOptions? debugOption = null, bool runInSamplingMode = false, bool captureAsSampleData= false) {
      if (debugOption!=null|| runInSamplingMode==true || captureAsSampleData==true) {
        ExpandOptions();
        if (debugOption != null) {
          // The enum member's name is used as the checkbox label, so it must equal the visible
          // text exactly.
          var option = EnumUtility.GetName(typeof(DebugOptions), debugOption);
          // A missing option is skipped silently, with no failure.
          GetOption(option)?.Click();
        }
        if (runInSamplingMode) {
          GetOption("Run in Sampling Mode")?.Click();
        }
        if (captureAsSampleData) {
          GetOption("Capture as Simple Data")?.Click();
        }

      }
      // The start button is clicked in every case, with or without options.
      ContainerElement.FindElementSafeWithWait(By.ClassName("dp-debugger-start-options__start-btn"), 5).Click();
    }
  }
}
