/*
 * Page model for the dialog that marks inputs as excluded: rows are clicked by their label text,
 * and the state is read from whether a row contains an "active" element. Both query methods close
 * the dialog before returning, so a test has to reopen it before querying again.
 */
using System.Linq;
using JaltaTec.UnitTests.Web.Extenders;
using JaltaTec.UnitTests.Web.PageModels.Dialogs;
using OpenQA.Selenium;

namespace JaltaTec.UnitTests.Web.PageModels.Controls
{
    public class ExcludeParametersDialog : Dialog
    {
        /// <summary>
        /// Matches the label text exactly, so leading or trailing spaces in the input make the
        /// lookup fail.
        /// </summary>
        private By GetCheckboxLocator(string input) => By.XPath($"//*[contains(@class, 'excluded-parameter__text')][text()='{input}']");
        private readonly By ExcludeButtonLocator = By.ClassName("excluded-parameters-dialog__exclude");

        public ExcludeParametersDialog(BasePage basePage) : base(basePage, ".excluded-parameters-dialog", true, true)
        {
        }

        public void ExcludeInputs(params string[] inputs)
        {
            foreach (var input in inputs)
            {
                GetCheckboxLocator(input).FindElement(DialogBodyElement).Click();
            }
        }

        public void ClickExclude() => ExcludeButtonLocator.FindElement(ContainerElement).Click();

        public bool HasExcludedInputs()
        {
            // True if any row is marked active; the dialog is closed after reading.
            var isActive = ContainerElement
                .FindElements(By.ClassName("excluded-parameter"))
                .Any(s => s.FindElementSafe(By.ClassName("active")) != null);
            Close();
            return isActive;
        }

        public bool IsExcluded(params string[] inputs)
        {
            var result = false;
            try
            {
                foreach (var input in inputs)
                {
                    // Finds the row whose trimmed text equals the input and checks it for an
                    // "active" marker.
                    result = ContainerElement
                         .FindElements(By.ClassName("excluded-parameter"))
                         .FirstOrDefault(s => s.Text.Trim().Equals(input))
                         .FindElementSafe(By.ClassName("active"))
                    != null;
                    // Stops at the first input that is not excluded, so true means every input was
                    // excluded.
                    if (false.Equals(result))
                        return result;
                }
            }
            finally
            {
                // The finally block closes the dialog even when a lookup throws.
                Close();
            }
            return result;


        }
    }
}
