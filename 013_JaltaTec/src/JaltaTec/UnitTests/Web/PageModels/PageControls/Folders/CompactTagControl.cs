using System;
using System.Linq;
using JaltaTec.UnitTests.Web.Extenders;
using TorveNor.Utilities.FrameworkUnitTests;
using OpenQA.Selenium;
using OpenQA.Selenium.Remote;

namespace JaltaTec.UnitTests.Web.PageModels.PageControls.Folders
{
    /// <summary>
    /// The portal's compact tag editor inside a container (a form control, the designer's info
    /// panel or the Manage Tags dialog): a text box whose suggestions pick tags, the selected tags
    /// as list items, and the "Add New Tag" pop-up that Enter opens for a tag not yet known.
    /// </summary>
    public class CompactTagControl
    {
        private const string NEW_TAG_POPUP_TITLE = "Add New Tag";

        private readonly RemoteWebDriver driver;
        private readonly IWebElement container;

        public CompactTagControl(RemoteWebDriver driver, IWebElement container)
        {
            this.driver = driver;
            this.container = container;
        }

        private IWebElement Input => container.FindElementSafe(By.TagName("input"));

        private string[] SelectedTags => container.FindElementsSafe(By.CssSelector(".compact-tag-container .dpc-list-item"))
            .Select(t => t.Text.Trim()).ToArray();

        /// <summary>
        /// The text typed in the tag box; setting it replaces the text, which opens the suggestions.
        /// </summary>
        public string Text
        {
            get => Input.GetAttribute("value");
            set
            {
                Input.Clear();
                Input.SendKeys(value);
            }
        }

        /// <summary>
        /// The hint the empty tag box shows.
        /// </summary>
        public string Watermark => Input.GetAttribute("placeholder");

        public void PressEnter()
        {
            Input.SendKeys(Keys.Enter);
        }

        /// <summary>
        /// Clicks the suggestion showing the tag's name; type part of it into Text first.
        /// </summary>
        public void SelectTag(string tagName)
        {
            IWebElement suggestion = null;
            driver.GetWaitableDriver().UntilWithoutTimeout(d =>
            {
                suggestion = driver.FindElements(By.CssSelector(".ui-autocomplete li"))
                    .FirstOrDefault(s => s.Displayed && s.Text.Trim() == tagName);
                return suggestion != null;
            });
            FrameworkUnitTestAssertion.AssertNotNull(suggestion, $"Fail: Tag '{tagName}' is not suggested on compact tag.");
            suggestion.Click();
        }

        /// <summary>
        /// Fails unless each given tag is among the selected tags.
        /// </summary>
        public void AssertSelectedTags(string failMessage, params string[] expectedTags)
        {
            string[] selected = null;
            driver.GetWaitableDriver(5).UntilWithoutTimeout(d => expectedTags.All((selected = SelectedTags).Contains));
            FrameworkUnitTestAssertion.Assert(expectedTags.All(selected.Contains),
                $"{failMessage}. Expected '{string.Join(", ", expectedTags)}', selected '{string.Join(", ", selected)}'.");
        }

        private IWebElement NewTagPopup => driver.GetWaitableDriver(5).GetDialogByTitle(NEW_TAG_POPUP_TITLE, false);

        public bool IsNewTagPopupDisplayed() => NewTagPopup?.Displayed == true;

        /// <summary>
        /// The question the "Add New Tag" pop-up asks, e.g. Do you want to create new tag:"Sales".
        /// </summary>
        public string GetMessageDisplayedOnNewTagPopup()
        {
            return NewTagPopup?.FindElementSafe(By.ClassName("ui-dialog-content"))?.Text.Trim();
        }
    }
}
