/*
 * Page model for a flow run part. It checks which flow the container renders and asserts the
 * container's CSS. It infers scrollbars by comparing the container's size with the size of the
 * inner form grid.
 */
using JaltaTec.UnitTests.Web.Extenders;
using TorveNor.Utilities.FrameworkUnitTests;
using OpenQA.Selenium;
using System;
using System.Drawing;


namespace JaltaTec.UnitTests.Web.PageModels.PageControls.Flows
{
  public class FlowRunSilverPart : BaseSilverPart
  {

    protected override string MainContainerSelector
    {
      get
      {
        return ".FlowRunSilverPart";
      }
    }

    public FlowRunSilverPart(BasePage page, string componentId) : base(page, componentId)
    {
    }

    public bool IsFlowIdMatching(string flowId)
    {
      // True when a descendant carries a flowid attribute equal to the given value. The value is
      // spliced into the selector as is.
      return MainContainer.FindElementSafe(By.CssSelector("div[flowid ='" + flowId + "']")) != null;
    }

    public override void AssertCssStyle(string css, string cssValue, string message)
    {
      AssertCssValue(MainContainer, css, cssValue, message);
    }

    Size GetSizeOfFlowRunPart
    {
      get
      {
        return MainContainer.Size;
      }
    }

    Size GetSizeOfDisplayedForm
    {
      get
      {
        return MainContainer.FindElement(By.ClassName("dp-container-grid")).Size;
      }
    }

    public bool IsVerticalScrollBarPresent()
    {
      // Example: a 400px-high container around a 600px-high grid with computed overflow 'auto'
      // gives true. Overflow 'scroll' or 'hidden' gives false.
      return GetSizeOfFlowRunPart.Height < GetSizeOfDisplayedForm.Height && MainContainer.GetCssValue("overflow").Equals("auto");
    }

    public bool IsHorizontalScrollBarPresent()
    {
      return GetSizeOfFlowRunPart.Width < GetSizeOfDisplayedForm.Width && MainContainer.GetCssValue("overflow").Equals("auto");
    }

    public override IWebElement GetElementByCss(string selector)
    {
      return FindElementByCss(SilverPartLayoutElement, selector, true);
    }
  }
}
