/*
 * Models a create dialog found by its title. The constructor waits for the loading indicator to
 * disappear before any lookup runs. Category and template lookups then search the dialog body by
 * CSS class and poll until an element with exactly the requested text is displayed. The select
 * methods assert that the lookup found something before clicking it. The assertion methods poll
 * for template presence or position and fail with a message describing the mismatch.
 */
using JaltaTec.UnitTests.Web.Extenders;
using TorveNor.Utilities.FrameworkUnitTests;
using OpenQA.Selenium;
using System.Collections.Generic;
using System.Linq;
using System;

namespace JaltaTec.UnitTests.Web.PageModels.Dialogs
{
    public class CreateEntityDialog : Dialog
    {
        /// <summary>
        /// Uses the title-based Dialog lookup with ".ui-dialog-content" as the body selector. It
        /// waits for loading here, so callers never query a dialog that still shows its loading
        /// placeholder.
        /// </summary>
        public CreateEntityDialog(BasePage page, string dialogTitle)
            : base(page, dialogTitle, ".ui-dialog-content", true, true)
        {
            WaitForLoading();
        }

        private IEnumerable<IWebElement> GetAllCategories()
        {
            // The result is null rather than empty when DialogBodyElement is null, which is why
            // callers read it with ?.
            return DialogBodyElement?.FindElementsSafe(By.CssSelector(".dp-registration-category"));
        }

        /// <summary>
        /// timeout is in seconds, and the text match is exact with no trimming. The lambda
        /// overwrites category on every poll, so the method returns whatever the last poll saw.
        /// </summary>
        private IWebElement GetCategory(string categoryName, int timeout = 60)
        {
            IWebElement category = null;

            // The category list is re-read on each poll inside DoSafeFromStaling, so an element
            // replaced between polls is looked up again on the next one.
            DoSafeFromStaling(() => WaitUntil(() =>
            {
                category = GetAllCategories()?.FirstOrDefault(i => i.Text == categoryName);
                return category != null && category.Displayed;
            }, TimeSpan.FromSeconds(timeout)));

            return category;
        }

        public bool IsCategoryDisplayed(string categoryName)
        {
            // Uses a shorter 10-second wait, and compares with true so that a missing category
            // yields false instead of null.
            return GetCategory(categoryName, 10)?.Displayed == true;
        }

        public string GetActiveCategory()
        {
            // The active category is the one carrying the --active modifier class. Its text is
            // trimmed here, unlike the exact match in GetCategory.
            return GetAllCategories()?.FirstOrDefault(i => i.HasClass("dp-registration-category--active"))?.Text.Trim();
        }

        public void SelectCategory(string categoryName)
        {
            var category = GetCategory(categoryName);
            FrameworkUnitTestAssertion.AssertNotNull(category,
                $"Category: {categoryName} is not displayed on Create Element Registration Dialog");

            category.Click();
        }

        private IEnumerable<IWebElement> GetAllTemplates()
        {
            // Templates are read from the templates container when it exists and from the whole
            // dialog body otherwise. The wait succeeds only once at least one template name is
            // found.
            IWebElement[] templates = null;
            WaitUntil(() =>
            {
                var templatesContainer = DialogBodyElement?.FindElementSafe(By.ClassName("dp-create-registration__templates"));
                var templateListContainer = templatesContainer ?? DialogBodyElement;
                templates = templateListContainer?
                    .FindElementsSafe(By.CssSelector(".dp-template-list .dp-template-list-item__name")).ToArray();
                return templates != null && templates.Length > 0;
            });
            return templates;
        }

        public int TemplatesCount()
        {
            // Counting inherits GetAllTemplates' wait, so the count is taken only after at least
            // one template has appeared.
            return GetAllTemplates().Count();
        }

        public void AssertTemplateNames(params string[] expectedTemplateNames)
        {
            foreach (string name in expectedTemplateNames)
            {
                // Each expected name gets its own 15-second wait, so the assertion stops at the
                // first name that never appears. The message re-reads the template list at failure
                // time.
                FrameworkUnitTestAssertion.Assert(HasTemplate(name, 15),
                    $"Fail: '{name}' template is not present on create entity dialog, present templates are : {String.Join(", ", GetAllTemplates())}");
            }
        }

        /// <summary>
        /// Uses a 5-second default, shorter than the 60 seconds GetTemplate itself defaults to.
        /// </summary>
        public bool HasTemplate(string templateName, int timeout = 5)
        {
            return GetTemplate(templateName, timeout) != null;
        }

        /// <summary>
        /// Follows the same pattern as GetCategory: an exact text match, a poll until the element
        /// is displayed, and the last value found is returned.
        /// </summary>
        private IWebElement GetTemplate(string templateName, int timeout = 60)
        {
            IWebElement template = null;

            DoSafeFromStaling(() => WaitUntil(() =>
            {
                template = GetAllTemplates().FirstOrDefault(i => i.Text == templateName);
                return template != null && template.Displayed;
            }, TimeSpan.FromSeconds(timeout)));

            return template;
        }

        public void SelectTemplate(string templateName)
        {
            var template = GetTemplate(templateName);
            FrameworkUnitTestAssertion.AssertNotNull(template,
                $"{templateName} template is not present in CreateEntityDialog");

            template.Click();
        }

        public void AssertTemplateOrder(string templateName, int order)
        {
            // order is 1-based. For example, order 3 reads ElementAtOrDefault(2), the third
            // template. A position past the end gives null, which never equals a non-null
            // templateName, so the wait keeps polling.
            var result = WebTestsHelper.GetWaitableDriver(_driver, 15).UntilWithoutTimeout<bool>(d =>
                {
                    var templateText = string.Empty;
                    // templateText stays an empty string if the read inside DoSafeFromStaling
                    // never completes, so a stale read does not count as a match.
                    DoSafeFromStaling(() => templateText = GetAllTemplates().ElementAtOrDefault(order - 1)?.Text);
                    return templateText == templateName;
                }
            );

            // result is false when the template at that position never matched within the wait.
            FrameworkUnitTestAssertion.Assert(result, "Templates have a wrong ordering");
        }

        public void WaitForLoading()
        {
            WaitUntil(() =>
            {
                // Each poll looks for a ".flex-centering" element containing "Loading..." with a
                // 1-second lookup. The wait ends once that lookup returns null.
                return WebTestsHelper.GetWaitableDriver(_driver, 1).GetElementByCssSelector(".flex-centering:contains('Loading...')") ==
                       null;
            });
        }
    }
}
