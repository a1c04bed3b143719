/*
 * Page model that lets Selenium UI tests drive a tag filter editor inside a property grid.
 * Initialize finds the drop-down arrow and the text input within FieldContainer once, while the
 * selected tags are searched for again on every access, so they reflect the page as it is at that
 * moment. The assertion and removal methods return this, so calls can be chained in one fluent
 * statement.
 */
using TorveNor.Utilities.FrameworkUnitTests;
using JaltaTec.UnitTests.Web.Extenders;
using JaltaTec.UnitTests.Web.PageModels.Controls;
using JaltaTec.UnitTests.Web.PageModels.Report;
using OpenQA.Selenium;
using System.Linq;

namespace JaltaTec.UnitTests.Web.PageModels.PropertyGrid.Editors
{
    public class TagFilterEditor : BaseEditor
    {
        /// <summary>
        /// Found once in Initialize, so this refers to the arrow that was present at that time.
        /// </summary>
        private IWebElement dropDownButton;
        private IWebElement input;

        public TagFilterEditor(BasePropertyGrid propertyGrid) : base(propertyGrid)
        {
        }

        /// <summary>
        /// Both lookups are limited to this editor's FieldContainer, so other editors' matching
        /// elements on the page are not picked up.
        /// </summary>
        protected override void Initialize()
        {
            // Arrow down holder icon
            dropDownButton = FieldContainer.FindElementSafe(By.ClassName("dpc-combo-box__arrow-down"));

            // text input
            input = FieldContainer.FindElementSafe(By.ClassName("dpc-tag-filter-editor__input"));
        }

        /// <summary>
        /// Returns selected tag elements array
        /// </summary>
        private IWebElement[] SelectedTags => FieldContainer.FindElementsSafe(By.ClassName("dpc-tag-filter-editor__selected-tag-holder")).ToArray();

        /// <summary>
        /// Opens tag list drop down
        /// </summary>
        public FilterLayerComboLayer OpenTagList()
        {
            dropDownButton.Click();
            return new FilterLayerComboLayer(_driver);
        }

        /// <summary>
        /// Set/Get the text in the input
        /// </summary>
        public string Text
        {
            get
            {
                return input.GetAttribute("value");
            }
            set
            {
                input.SendKeys(value);
            }
        }

        /// <summary>
        /// Asserts selected tags count
        /// </summary>
        public TagFilterEditor AssertSelectedTagsCount(int count)
        {
            int actualCount = 0;
            // The condition is checked repeatedly until the count matches. actualCount keeps the
            // last value it saw, so the assertion message can report it; for example, expecting 2
            // while 3 tags are shown gives "Expected: 2, Actual: 3".
            WaitUntil(() =>
            {
                actualCount = SelectedTags.Count();
                return actualCount == count;
            });
            FrameworkUnitTestAssertion.Assert(
                count == actualCount,
                $"Fail: Selected tags count is not matched, Expected: {count}, Actual: {actualCount}"
                );
            return this;
        }

        /// <summary>
        /// Asserts selected tags
        /// </summary>
        public TagFilterEditor AssertTagSelected(string tagName)
        {
            // The first tag whose text matches ignoring case is used, and nothing waits for it to
            // appear, unlike the count check.
            var selectedTag = SelectedTags.FirstOrDefault(x => x.Text.Equals(tagName, System.StringComparison.OrdinalIgnoreCase));
            FrameworkUnitTestAssertion.Assert(selectedTag != null && selectedTag.Displayed == true, $"Fail: '{tagName}' tag is not selected");
            return this;
        }

        /// <summary>
        /// Removes the tag from the selected tag list
        /// </summary>
        public TagFilterEditor RemoveSelectedTag(string tagName)
        {
            var tagElement = SelectedTags.FirstOrDefault(x => x.Text.Equals(tagName, System.StringComparison.OrdinalIgnoreCase));
            // The assertion comes before tagElement is used, so a missing tag is reported through
            // the framework instead of failing on the lookup below.
            FrameworkUnitTestAssertion.Assert(tagElement != null && tagElement.Displayed == true, $"Fail: '{tagName}' tag has to be selected to be removed");
            var clearTagHolder = tagElement.FindElementSafe(By.ClassName("dpc-tag-filter-editor__clear-tag"));
            // The click happens only when a clear icon was found inside the tag.
            clearTagHolder?.Click();
            return this;
        }
    }
}
