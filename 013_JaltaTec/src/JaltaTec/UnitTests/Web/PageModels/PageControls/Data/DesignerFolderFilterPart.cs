/*
 * Drives the designer folder filter box in Selenium tests. Typing or pressing the down arrow in
 * its input opens a panel holding suggestions, type checkboxes and tag checkboxes. Chosen filters
 * appear as tokens in the box, and each token is labelled Search, Type or Tag. Every helper looks
 * its element up again on each call, so the order of calls matters only as far as the page does:
 * the panel must be open before the type, tag or suggestion helpers can find anything.
 */
using JaltaTec.UnitTests.Web.Extenders;
using JaltaTec.UnitTests.Web.PageModels.Controls;
using OpenQA.Selenium;
using System;
using System.Linq;

namespace JaltaTec.UnitTests.Web.PageModels.PageControls.Data
{
    public class DesignerFolderFilterPart : BaseSilverPart
    {
        protected override string MainContainerSelector => ".dp-designerfolder-filter";

        public DesignerFolderFilterPart(BasePage page, string componentId) : base(page, componentId)
        {

        }
        private IWebElement GetTextBox()
        {
            // The first input under the container is taken as the text box.
            return MainContainer.FindElementSafe(By.TagName("input"));
        }
        public void OpenFilterPanel()
        {
            // Pressing the down arrow in the box is how the filter panel gets opened.
            GetTextBox().SendKeys(Keys.ArrowDown);
        }
        public string SearchText
        {
            get => GetTextBox().GetAttribute("value");
            set
            {
                // Clearing first makes the new value replace the old text instead of being
                // appended to it.
                GetTextBox().Clear();
                GetTextBox().SendKeys(value);
            }
        }
        private IWebElement[] GetAllFilters()
        {
            return MainContainer.FindElementsSafe(By.ClassName("token-input-token-facebook")).ToArray();
        }
        private IWebElement[] GetFilters(FilterOptions options)
        {
            // Tokens are told apart by the label in their text; every option other than Search and
            // Types, Tags included, falls through to the "Tag: " match.
            if (options == FilterOptions.Search)
                return GetAllFilters().Where(i => i.Text.Trim().Contains("Search: ")).ToArray();
            else if (options == FilterOptions.Types)
                return GetAllFilters().Where(i => i.Text.Trim().Contains("Type: ")).ToArray();
            return GetAllFilters().Where(i => i.Text.Trim().Contains("Tag: ")).ToArray();
        }
        private IWebElement GetFilter(FilterOptions options, string filterText)
        {
            // Only the trimmed text of the token's <b> element is compared, exactly and with case,
            // and the first matching token is returned or null.
            return GetFilters(options).FirstOrDefault(i => i.FindElementSafe(By.TagName("b")).Text.Trim() == filterText);
        }
        public void AssertHasFilters(FilterOptions options, string[] filterText)
        {
            // The check stops and throws on the first text with no token, and an empty array
            // passes without any check.
            for (int i = 0; i < filterText.Count(); i++)
            {
                if (GetFilter(options, filterText[i]) == null)
                {
                    throw new Exception(" Filter having text as '" + filterText[i] + "' of option '" + options.ToString() + "' is not present in the folderfilterpart's textbox. ");
                }
            }
        }
        public void RemoveFilter(FilterOptions options, string filterText)
        {
            // The token's own element with class "CTVclose" is clicked, which removes only that
            // one filter.
            GetFilter(options, filterText).FindElementSafe(By.ClassName("CTVclose")).Click();
        }
        private IWebElement GetSearchIcon()
        {
            return FindElementByCss(MainContainer, ".dp-searchbox__submit");
        }
        public void ClickOnSearchIcon()
        {
            GetSearchIcon().Click();
        }
        private IWebElement GetCrossIcon()
        {
            return FindElementByCss(MainContainer, ".dp-searchbox__remove");
        }
        public void ClearAllFilters()
        {
            GetCrossIcon().Click();
        }
        private IWebElement GetFilterPanel()
        {
            // Unlike the search and cross icons, the panel is looked up without MainContainer as
            // its root.
            return FindElementByCss(".dp-designerfolder-filterpanel", true);
        }
        public bool IsFilterPanelDisaplyed()
        {
            // After waiting up to five seconds, the state is read again, so false is returned if
            // the panel is still hidden.
            WaitUntil(() => GetFilterPanel().Displayed, TimeSpan.FromSeconds(5));
            return GetFilterPanel().Displayed;
        }
        private IWebElement GetSuggestions()
        {
            return GetFilterPanel().FindElementSafe(By.ClassName("df-filter-suggestions"));
        }
        public bool IsSuggestionsDisaplayedWithWait()
        {
            WaitUntil(() => GetSuggestions().Displayed, TimeSpan.FromSeconds(5));
            return GetSuggestions().Displayed;
        }
        public TreeView SuggestionTree
        {
            // Each read wraps the suggestions element as it is found at that moment.
            get => new TreeView(_driver, GetSuggestions());
        }
        private IWebElement GetTypesDiv()
        {
            return GetFilterPanel().FindElementSafe(By.ClassName("df-filter-types"));
        }
        private IWebElement[] GetAllTypes()
        {
            return GetTypesDiv().FindElementsSafe(By.ClassName("dp-check-holder")).ToArray();
        }
        private IWebElement GetType(string nameWithCount)
        {
            // The caller must pass the label exactly as shown, count included, since the trimmed
            // text is compared in full.
            return GetAllTypes().FirstOrDefault(i => i.Text.Trim() == nameWithCount);
        }
        public bool HasTypeWithCount(string nameWithCount)
        {
            return GetType(nameWithCount).Displayed;
        }
        public void SelectType(string nameWithCount)
        {
            GetType(nameWithCount).FindElementSafe(By.CssSelector("input[type='checkbox']")).Click();
        }
        public bool IsTypeSelected(string nameWithCount)
        {
            // Selection is judged by a descendant carrying the checked='checked' attribute, not by
            // the checkbox's live Selected state.
            return GetType(nameWithCount).FindElementSafe(By.CssSelector("[checked='checked']")) != null;
        }
        private IWebElement GetTagsDiv()
        {
            return GetFilterPanel().FindElementSafe(By.ClassName("df-filter-tags"));
        }
        private IWebElement[] GetAllTags()
        {
            return GetTagsDiv().FindElementsSafe(By.ClassName("dp-check-holder")).ToArray();
        }
        private IWebElement GetTag(string tagName)
        {
            // Tags are matched the same way as types, by their exact trimmed label.
            return GetAllTags().FirstOrDefault(i => i.Text.Trim() == tagName);
        }
        public bool HasTag(string tagName)
        {
            return GetTag(tagName).Displayed;
        }
        public void SelectTag(string tagName)
        {
            GetTag(tagName).FindElementSafe(By.CssSelector("input[type='checkbox']")).Click();
        }
        public bool IsTagSelected(string tagName)
        {
            return GetTag(tagName).FindElementSafe(By.CssSelector("[checked='checked']")) != null;
        }
    }
}
