/*
 * Page model for a tag browser part with a three-level drill-down: tags in the list open a tag
 * details panel, and category rows in that panel open an entity details list. Each region finds
 * its elements beneath the element of the level above, so category and entity members find nothing
 * until the details panel is shown. Lists are queried again on every call. Tags are matched by
 * their name attribute and the lower levels by element text.
 */
using JaltaTec.UnitTests.Web.Extenders;
using TorveNor.Utilities.FrameworkUnitTests;
using OpenQA.Selenium;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;


namespace JaltaTec.UnitTests.Web.PageModels.PageControls.Folders
{
  public class TagBrowser : BaseSilverPart
  {
    #region Common

    protected override string MainContainerSelector
    {
      get
      {
        return ".SP-Content";
      }
    }

    public TagBrowser(BasePage page, string componentId) : base(page, componentId)
    {
    }

    IWebElement[] GetAllTags()
    {
      return MainContainer.FindElementsSafe(By.ClassName("TagBrowserDiv")).ToArray();
    }

    IWebElement GetTag(string tagName)
    {
      // Matches the trimmed name attribute exactly, not the visible text. Returns null when no tag
      // matches.
      return GetAllTags().FirstOrDefault(i => i.GetAttribute("name").Trim().Equals(tagName));
    }

    public bool IsTagPresent(string tagName)
    {
      return GetTag(tagName) != null;
    }

    public void ClickOnTag(string tagName)
    {
      GetTag(tagName).Click();
    }

    #endregion

    #region Tag Info

    IWebElement GetTagDetailsElement()
    {
      return MainContainer.FindElementSafe(By.ClassName("TagBrowserTagDetailMain"));
    }

    public bool IsTagDetailsDisplayed()
    {
      // Waits for the state, then reads it again, so the returned value reflects the page after
      // the wait.
      WaitUntil(() => GetTagDetailsElement().Displayed);
      return GetTagDetailsElement().Displayed;
    }

    public bool IsTagDetailsHidden()
    {
      WaitUntil(() => !GetTagDetailsElement().Displayed);
      return !GetTagDetailsElement().Displayed;
    }

    public bool IsCorrectTagsDetailsDisplayed(string tagName)
    {
      // Compares the text of the element whose id contains 'divTagNameMmain_' with the tag name,
      // exact and untrimmed.
      return GetTagDetailsElement().FindElementSafe(By.CssSelector("[id *='divTagNameMmain_']")).Text.Equals(tagName);
    }

    public void ClickOnCrossIcon(string tagName)
    {
      GetTagDetailsElement().FindElementSafe(By.ClassName("TagBrowserSpanCancel")).Click();
    }


    #endregion


    #region EntitiesCategory   

    IWebElement[] GetEntitiesCategory()
    {
      return GetTagDetailsElement().FindElementsSafe(By.ClassName("TagBrowserTagDetails")).ToArray();
    }

    IWebElement GetEntityCategory(string entitiesCategory)
    {
      // Substring match: the first category row whose text contains the argument wins, so 'Doc'
      // would also select 'Documents'.
      return GetEntitiesCategory().FirstOrDefault(t => t.Text.Contains(entitiesCategory));
    }

    public List<string> GetEntitiesCategoryName()
    {
      List<string> entityCategoryNameList = new List<string>();
      if (GetEntitiesCategory().Count() > 0)
      {
        foreach (var entityCategoryName in GetEntitiesCategory())
        {
          // Removes a line break followed by one digit or hyphen, which drops a single-digit count
          // from the row text. Example: 'Documents\r\n5' becomes 'Documents'.
          entityCategoryNameList = GetEntitiesCategory().Select(t => Regex.Replace(t.Text, @"\r\n[\d-]", string.Empty)).ToList();
        }
      }
      return entityCategoryNameList;
    }

    public void AssertEntitiesCategoryName(string[] entitiesCategory, string failMessage, int timeOut = 2)
    {
      WaitUntil(() =>
       {
         // Order-sensitive comparison. After the wait the names are read once more, and a
         // FrameworkAssertion lists the expected and actual values joined by commas.
         return GetEntitiesCategoryName().SequenceEqual(entitiesCategory.ToList());
       }, TimeSpan.FromSeconds(timeOut));

      if (!GetEntitiesCategoryName().SequenceEqual(entitiesCategory.ToList()))
      {
        throw new FrameworkAssertion(failMessage + ", Expected : " + string.Join(", ", entitiesCategory) + ", Actual : " + string.Join(", ", GetEntitiesCategoryName()));
      }
    }

    public int GetCategorisedEntitiesCount(string entitiesCategory)
    {
      // The count label's text is parsed with Convert.ToInt32, so it must hold a plain integer.
      return Convert.ToInt32(GetEntityCategory(entitiesCategory).FindElementSafe(By.ClassName("TagBrowserTagDetailsCount")).Text);
    }

    public void ClickOnEntityCategory(string entityCategory)
    {
      GetEntityCategory(entityCategory).Click();
    }

    #endregion

    #region EntityCategoriesDetails   

    IWebElement GetEntityCategoriesDetails()
    {
      return GetTagDetailsElement().FindElementSafe(By.CssSelector("[id*='divDisplayDet_']"));
    }

    public bool IsEntityCategoriesDetailsDisplayed()
    {
      WaitUntil(() => GetEntityCategoriesDetails().Displayed);
      return GetEntityCategoriesDetails().Displayed;
    }

    public bool IsEntityCategoriesDetailsHidden()
    {
      WaitUntil(() => !GetEntityCategoriesDetails().Displayed);
      return !GetEntityCategoriesDetails().Displayed;
    }

    IWebElement[] GetEntities()
    {
      return GetEntityCategoriesDetails().FindElementsSafe(By.ClassName("TagBrowserTagDetailsDiv")).ToArray();
    }

    IWebElement GetEntity(string entity)
    {
      // Exact, untrimmed text match, while GetEntitiesName trims the names it returns.
      return GetEntities().FirstOrDefault(i => i.Text.Equals(entity));
    }

    public List<string> GetEntitiesName()
    {
      List<string> entityNameList = new List<string>();
      if (GetEntities().Count() > 0)
      {
        foreach (var entityCategoryName in GetEntitiesCategory())
        {
          // Entity texts are trimmed. The list is filled inside a loop over category rows, so it
          // stays empty when no category rows are found.
          entityNameList = GetEntities().Select(t => t.Text.Trim()).ToList();
        }
      }
      return entityNameList;
    }

    public void AssertingEntitiesName(string[] entityName, string entity, string failMessage, int timeOut = 2)
    {
      WaitUntil(() =>
      {
        // Order-sensitive comparison against trimmed entity names, followed by one last read for
        // the failure message.
        return GetEntitiesName().SequenceEqual(entityName.ToList());
      }, TimeSpan.FromSeconds(timeOut));

      if (!GetEntitiesName().SequenceEqual(entityName.ToList()))
      {
        throw new FrameworkAssertion(failMessage + ", Expected : " + string.Join(", ", entityName) + ", Actual : " + string.Join(", ", GetEntitiesName()));
      }
    }

    public void ClickOnEntity(string entityName)
    {
      GetEntity(entityName).Click();
    }


    #endregion

    #region Styling   

    public void AssertControlStyle(string css, string cssValue, string message)
    {
      // The styled root is the first element under the container whose id contains 'mainDiv_'.
      IWebElement dynamicMainDiv = MainContainer.FindElementSafe(By.CssSelector("[id*='mainDiv_']"));
      AssertCssValue(dynamicMainDiv, css, cssValue, message);
    }

    public void AssertTagNameStyle(string css, string cssValue, string message)
    {
      // Checks only the first tag in the list.
      AssertCssValue(GetAllTags().First(), css, cssValue, message);
    }

    #endregion
  }
}
