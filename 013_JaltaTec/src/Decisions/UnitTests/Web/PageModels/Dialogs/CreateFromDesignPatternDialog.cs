/*
 * Dialog for creating an entity from a design pattern that adds a check that the inherited Type
 * value equals the expected pattern name.
 */
using TorveNor.Utilities.FrameworkUnitTests;
using OpenQA.Selenium;
using System;
using JaltaTec.UnitTests.Web;
using JaltaTec.UnitTests.Web.Extenders;
using JaltaTec.UnitTests.Web.PageModels.Dialogs;
using JaltaTec.UnitTests;

namespace Decisions.UnitTests.Web.PageModels.Dialogs {
  public class CreateFromDesignPatternDialog : CreateEntityNameDialog {

    public CreateFromDesignPatternDialog(BasePage page, string dialogTitle) : base(page, dialogTitle) { }

    public void EnsureDesignPatternName(string designPatternName) {
      // Type is read again on every poll with a timeout of 5. The failure message reads Type once
      // more to report the actual value.
      bool isNamepresent = _driver.GetWaitableDriver(5).UntilWithoutTimeout((IWebDriver d) => {
        return Type == designPatternName;
      });
      FrameworkUnitTestAssertion.Assert(isNamepresent, "Design pattern name does not matched, Expected: " + designPatternName + " but getting: " + Type);
    }
  }
}
