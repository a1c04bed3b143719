/*
 * Page model that browser tests use for a run assignments part. Its regions group display checks
 * on the read-only assignment text, the start, refresh and next buttons, the control panel's count
 * and report labels, the no-assignment message, and CSS assertions on each of these. Every element
 * property queries the container again on each access, so values reflect the page at call time.
 * Most checks poll with WaitUntil before comparing; the alignment and opacity checks compare once.
 */
using JaltaTec.UnitTests.Web.Extenders;
using TorveNor.Utilities.FrameworkUnitTests;
using OpenQA.Selenium;
using System;

using Welnotec.Components;
using TorveNor.Design.Properties;

namespace JaltaTec.UnitTests.Web.PageModels.PageControls.Flows
{
  public class RunAssignmentsSilverPart : BaseSilverPart
  {
    #region Common

    protected override string MainContainerSelector
    {
      get { return ".ra-run-assignment-container"; }
    }

    public RunAssignmentsSilverPart(BasePage page, string componentId) : base(page, componentId)
    {
    }

    public override T GetComponentByID<T>(string componentId)
    {
      // Asserts that the component sits inside this part's container before handing off to the
      // base lookup, so a component outside this container fails the test here. The failure
      // message names the requested type T.
      bool result = (FindElementByCss(MainContainer, "[data-component-id='" + componentId + "']") != null);
      FrameworkUnitTestAssertion.Assert(result, string.Format("Fail: '{0}' control is not present under 'RunAssignmentsSilverPart' control.", typeof(T)));
      return base.GetComponentByID<T>(componentId);
    }

    IWebElement DisplayPanel
    {
      get
      {
        return MainContainer.FindElementSafe(By.ClassName("ra-display-panel"));
      }
    }

    #endregion

    #region Display

    IWebElement AssignmentDetailsElement
    {
      get
      {
        return MainContainer.FindElementSafe(By.CssSelector(".readonly-assignment-text-holder span"));
      }
    }

    public bool IsReadOnly(int timeout  = 5)
    {
      bool result = false;
      WaitUntil(() => result = MainContainer.FindElementSafe(By.ClassName("readonly-assignment")) != null, TimeSpan.FromSeconds(timeout));
      return result;
    }

    public void AssertAssignmentDetailsText(string expectedText, string failMessage, int timeout = 5)
    {
      bool result = false;
      // The details text must match exactly, case and whitespace included. The failure message
      // reads the text again, so it shows the value at assertion time.
      WaitUntil(() => result = (AssignmentDetailsElement.Text == expectedText), TimeSpan.FromSeconds(timeout));
      FrameworkUnitTestAssertion.Assert(result, failMessage + " expected '" + expectedText + "' but getting '" + AssignmentDetailsElement.Text + "'.");
    }

    public void AssertAssignmentDetailsTextPosition(LabelVerticalAlignment alignment, string failMessage)
    {
      IWebElement surface = DisplayPanel.FindElementSafe(By.ClassName("form-surface-view"));
      // Alignment is judged against the form surface inside the display panel, not against the
      // outer container.
      bool result = WebTestsHelper.IsVerticallyAligned(surface, AssignmentDetailsElement, alignment);
      FrameworkUnitTestAssertion.Assert(result, failMessage + " expected alignment as '" + alignment.ToString() + "'");
    }

    public void AssertLayerTransparency(int givenValue, string failMessage)
    {
      // Maps a transparency percentage to CSS opacity: givenValue 25 gives 1 - 0.25 = 0.75, 0
      // gives 1 and 100 gives 0. The comparison is exact decimal equality with the parsed computed
      // style.
      decimal expectedOpacity = 1 - ((decimal)givenValue) / 100;
      decimal actualOpacity = System.Convert.ToDecimal(MainContainer.FindElementSafe(By.ClassName("readonly-assignment")).GetCssValue("opacity"));
      bool result = expectedOpacity == actualOpacity;
      FrameworkUnitTestAssertion.Assert(result, failMessage + " expected opacity as'" + expectedOpacity + "' but getting '" + actualOpacity + "'.");
    }

    public bool AsserttAssignmentDetailsFontFamily(string cssValue)
    {
      return HasFontFamily(AssignmentDetailsElement, cssValue);
    }

    public void AsserttAssignmentDetailsTextStyle(string css, string cssValue, string message)
    {
      AssertCssValue(AssignmentDetailsElement, css, cssValue, message);
    }

    #endregion

    #region Start

    IWebElement StartButton
    {
      get
      {
        return MainContainer.FindElementSafe(By.ClassName("ra-btn-start"));
      }
    }

    public bool IsStartButtonVisible(int timeout = 10)
    {
      bool result = false;
      WaitUntil(() => result = StartButton.Displayed, TimeSpan.FromSeconds(timeout));
      return result;
    }

    public bool IsStartButtonHidden(int timeout = 5)
    {
      bool result = false;
      // Polls until the button reports Displayed as false and returns the last result.
      WaitUntil(() => result = !StartButton.Displayed, TimeSpan.FromSeconds(timeout));
      return result;
    }

    public void Start()
    {
      // Waits until the button is clickable, then clicks a freshly queried button, since the
      // property looks it up again on each access.
      WaitUntil(() =>
      {
        return StartButton.IsClickable();
      });
      StartButton.Click();
    }

    public string StartButtonText
    {
      get
      {
        // Reads the value attribute, not Text, so the caption comes from the button's value.
        return StartButton.GetAttribute("value");
      }
    }

    #endregion

    #region Refresh   

    IWebElement RefreshButton
    {
      get
      {
        return MainContainer.FindElementSafe(By.ClassName("ra-lbl-refresh"));
      }
    }

    public void Refresh()
    {
      // Same wait-then-click order as Start, applied to the refresh label.
      WaitUntil(() =>
      {
        return RefreshButton.IsClickable();
      });
      RefreshButton.Click();
    }

    #endregion

    #region Next   

    IWebElement NextButton
    {
      get
      {
        return MainContainer.FindElementSafe(By.ClassName("ra-btn-next"));
      }
    }

    public void Next()
    {
      NextButton.Click();
    }

    #endregion

    #region Control panel

    IWebElement ControlPanel
    {
      get
      {
        return MainContainer.FindElementSafe(By.ClassName("ra-control-panel"));
      }
    }

    public bool IsControlPanelDisplayed(int timeout = 10)
    {
      bool result = false;
      WaitUntil(() => result = ControlPanel.Displayed, TimeSpan.FromSeconds(timeout));
      return result;
    }

    public void AssertCountText(string expectedCountText, string failMessage, int timeout = 5)
    {
      bool result = false;
      // The text is read once before waiting, so the failure message has a value even if the
      // predicate never runs. Each poll then refreshes it, and the message shows the last text
      // seen.
      string actualCountText =  ControlPanel.FindElementSafe(By.ClassName("ra-lbl-count")).Text;
      WaitUntil(() =>
      {
        actualCountText = ControlPanel.FindElementSafe(By.ClassName("ra-lbl-count")).Text;
        result = actualCountText.Equals(expectedCountText);
        return result;
      }, TimeSpan.FromSeconds(timeout));
      FrameworkUnitTestAssertion.Assert(result, failMessage + " Expected count text as '" + expectedCountText + "' but getting '" + actualCountText + "'.");
    }

    public void AssertReportName(string expectedReportName, string failMessage, int timeout = 5)
    {
      bool result = false;
      // Same pattern as AssertCountText, applied to the report name label.
      string actualReportName = ControlPanel.FindElementSafe(By.ClassName("ra-lbl-report-name")).Text;
      WaitUntil(() =>
      {
        actualReportName = ControlPanel.FindElementSafe(By.ClassName("ra-lbl-report-name")).Text;
        result = actualReportName.Equals(expectedReportName);
        return result;
      }, TimeSpan.FromSeconds(timeout));
      FrameworkUnitTestAssertion.Assert(result, failMessage + " Expected report name as '" + expectedReportName + "' but getting '" + actualReportName + "'.");
    }

    #endregion

    #region No assignment   

    IWebElement NoAssignment
    {
      get
      {
        return MainContainer.FindElementSafe(By.ClassName("ra-message"));
      }
    }

    public bool IsNoAssignmentMessageDisplayed(int timeout = 10)
    {
      bool result = false;
      // Polls the message element until it is displayed; NoAssignmentMessage then gives its text.
      WaitUntil(() => result = NoAssignment.Displayed, TimeSpan.FromSeconds(timeout));
      return result;
    }

    public string NoAssignmentMessage
    {
      get
      {
        return NoAssignment.Text;
      }
    }

    #endregion

    #region Styling   

    public void AssertContainerStyle(string css, string cssValue, string message)
    {
      // Container styles are read from the display panel, not from the outer container element.
      AssertCssValue(DisplayPanel, css, cssValue, message);
    }  

    public void AssertStartButonStyle(string css, string cssValue, string message)
    {
      AssertCssValue(StartButton, css, cssValue, message);
    }

    public void AssertRefreshStyle(string css, string cssValue, string message)
    {
      AssertCssValue(RefreshButton, css, cssValue, message);
    }

    public void AssertNextButonStyle(string css, string cssValue, string message)
    {
      AssertCssValue(NextButton, css, cssValue, message);
    }
  }  

  #endregion
}
