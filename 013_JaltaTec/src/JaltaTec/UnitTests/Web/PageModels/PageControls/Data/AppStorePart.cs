/*
 * Page model that browser tests use for an app store part. It finds the part's container by CSS
 * class, then finds the tab buttons and app cards beneath it, and offers clicks, waits and style
 * checks on them. Each lookup queries the live page again instead of caching elements, so every
 * call sees the current DOM. All card-level members go through one lookup that matches a card by
 * its trimmed title text. The boolean checks poll with WaitUntil and return the last value their
 * predicate produced.
 */
using JaltaTec.UnitTests.Web.Extenders;
using TorveNor.Utilities.FrameworkUnitTests;
using OpenQA.Selenium;
using System;
using System.Drawing;
using System.Linq;

namespace JaltaTec.UnitTests.Web.PageModels.PageControls.Data
{
  public class AppStorePart : BaseSilverPart
  {
    protected override string MainContainerSelector
    {
      get
      {
        return ".dp-appstore-part";
      }
    }

    public AppStorePart(BasePage page, string componentId) : base(page, componentId)
    {
    }

    IWebElement[] AllTabs
    {
      get
      {
        return MainContainer.FindElementsSafe(By.ClassName("dp-appstore__button")).ToArray();
      }
    }

    IWebElement GetTab(string tabName)
    {
      // Matches the exact visible text of the button. Returns null when no tab has that text, and
      // the first match wins when names repeat.
      return AllTabs.FirstOrDefault(s => s.Text == tabName);
    }

    public void SwitchToTab(string tabName)
    {
      GetTab(tabName).Click();
    }

    public bool IsTabSelected(string tabName, int timeout = 5)
    {
      bool result = false;
      // The lambda stores each check in result, so the method returns the outcome of the last
      // poll, or false if the predicate never ran.
      WaitUntil(() => result = GetTab(tabName).HasClass("dp-appstore__button--selected"), TimeSpan.FromSeconds(timeout));
      return result;
    }

    IWebElement[] AllAppOrModule
    {
      get
      {
        return MainContainer.FindElementsSafe(By.ClassName("app-card")).ToArray();
      }
    }

    IWebElement GetAppOrModule(string title)
    {
      // Only the title element is compared, after trimming, so a card titled ' Sales ' on the page
      // matches 'Sales'.
      return AllAppOrModule.FirstOrDefault(i => i.FindElementSafe(By.ClassName("app-card__title")).Text.Trim().Equals(title));
    }

    public Size GetAppOrModuleSize(string title)
    {
      return GetAppOrModule(title).Size;
    }

    public bool HasAppOrModule(string title, int timeout = 10)
    {
      bool result = false;
      // The null check runs first, so a missing card yields false before Displayed is read. The
      // card is looked up twice on each poll.
      WaitUntil(() => result = (GetAppOrModule(title) != null && GetAppOrModule(title).Displayed), TimeSpan.FromSeconds(timeout));
      return result;
    }

    public bool HasDescription(string title, int timeout = 5)
    {
      bool result = false;
      WaitUntil(() => {
        // The null-conditional keeps a missing card from failing the poll; the description then
        // counts only if it is found and shown.
        IWebElement desc = GetAppOrModule(title)?.FindElementSafe(By.ClassName("app-card__description"));
        return result = (desc != null && desc.Displayed);
      }, TimeSpan.FromSeconds(timeout));
      return result;
    }

    public void Details(string title)
    {
      GetAppOrModule(title).FindElementSafe(By.ClassName("app-card__details")).Click();
    }

    public bool IsAppOrModuleInstalled(string title, int timeout = 5)
    {
      bool result = false; IWebElement install = null;
      WaitUntil(() =>
      {
        install = GetAppOrModule(title).FindElementSafe(By.ClassName("app-card__installed"));
        return result = (install != null && install.Displayed);
      }, TimeSpan.FromSeconds(timeout));
      return result;
    }

    public bool HasThumbnail(string title, string source, bool reletive = true)
    {
      IWebElement image = GetAppOrModule(title).FindElementSafe(By.ClassName("app-card__image"));
      return image.HasSource(source, reletive);
    }

    public void AssertBackgroundColor(string title, string color)
    {
      IWebElement appCard = GetAppOrModule(title).FindElementSafe(By.ClassName("dp-flip-front"));
      AssertCssValue(appCard, "background-color", color, "Fail:'" + title + "'  app card does not has given expected background color.");
    }
  }
}
