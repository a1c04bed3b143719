/*
 * Drives a truth-table rule designer in a browser through Selenium for UI tests, on top of the
 * base rule designer page. Element lookups are properties and small methods that query the DOM
 * again on every call. They start from rootElement's rule surface and narrow to the header row,
 * body rows, phrase and output cells, and the default result row. Actions such as adding rows,
 * columns and outputs or editing cells through inline editors and the rule builder layer mostly
 * return this, so a test can chain them. Ensure and Assert methods first poll the page with
 * WaitUntil or the waitable driver, because the designer re-renders after edits, and then report
 * through FrameworkUnitTestAssertion. Many edits end by closing the layer and waiting for
 * reloading or the spinner, so the next lookup sees the updated table.
 */
using TorveNor.Utilities.FrameworkUnitTests;
using OpenQA.Selenium;
using OpenQA.Selenium.Interactions;
using OpenQA.Selenium.Remote;
using OpenQA.Selenium.Support.UI;
using System;
using System.Linq;
using System.Threading;
using TorveNor;
using TorveNor.Utilities;
using JaltaTec.UnitTests.Web;
using JaltaTec.UnitTests.Web.Designers;
using JaltaTec.UnitTests.Web.Designers.Rule;
using JaltaTec.UnitTests.Web.Extenders;
using JaltaTec.UnitTests.Web.PageModels.Common;
using JaltaTec.UnitTests.Web.PageModels.Controls;
using JaltaTec.UnitTests.Web.PageModels.Designer.Helper;
using JaltaTec.UnitTests.Web.PageModels.PropertyGrid;
using JaltaTec.UnitTests.Web.PageModels.PropertyGrid.Editors;
using JaltaTec.UnitTests.Web.Utilities;
using Decisions.UnitTests.Web.PageModels.Common;
using JaltaTec.UnitTests;

namespace Decisions.UnitTests.Web.Designers.Rule.Pages
{
    public class BaseTruthTableDesigner : BaseRuleDesignerPage
    {
        /// <summary>
        /// Hands the id, name and credentials to the base constructor, with fixed values for the
        /// remaining base parameters; the credentials fall back to the defaults when not given.
        /// </summary>
        public BaseTruthTableDesigner(RemoteWebDriver webDriver, string truthtableId, string name, string userId = "admin@testsite.example", string password = "admin") : base(webDriver, truthtableId, name, null, true, 0, "ruleid", userId, password)
        {
        }

        public BaseTruthTableDesigner(RemoteWebDriver webDriver, string truthtableId, string name, int order) : base(webDriver, truthtableId, name, order)
        {
        }

        public BaseTruthTableDesigner(RemoteWebDriver webDriver, string ruleName, int order) : base(webDriver, ruleName, order)
        {
        }


        protected IWebElement RuleSurface
        {
            get
            {
                // Each access searches again from rootElement, so a caller gets the element from
                // the current render and not one that an earlier edit replaced; every table lookup
                // below is scoped through this surface.
                return rootElement.FindElementSafe(By.ClassName("rule-surface"));
            }
        }

        private IWebElement TruthTableHeader
        {
            get
            {
                // Scope for the header column lookups and the add-column and add-output icons, all
                // of which live in this header row.
                return RuleSurface.FindElementSafe(By.ClassName("tt-table__header-row"));
            }
        }

        /* --- Columns methods --- */

        protected IWebElement[] GetAllHeaderPhraseColumn
        {
            // Header cells with the phrase column class; an index into this array is the colIndex
            // used by header validation, GetHeaderCell, the anchor and verb lookups, and
            // RemoveColumn.
            get
            {
                return TruthTableHeader.FindElementsSafe(By.ClassName("tt-table__col-phrase")).ToArray();
            }
        }

        protected IWebElement[] GetAllHeaderOutputColumn
        {
            get
            {
                // Header cells with the output column class, in page order; RemoveOutput,
                // GetRemoveOutputIcon and EnsureHasOutputs index or scan this array.
                return TruthTableHeader.FindElementsSafe(By.ClassName("tt-table__col-output")).ToArray();
            }
        }


        protected IWebElement[] GetAllHeaderColumn
        {
            get
            {
                // Counts every th in the header row whatever its class, so AssertColumnCount
                // includes phrase, output and any other header cells together.
                return TruthTableHeader.FindElementsSafe(By.TagName("th")).ToArray();
            }
        }

        /* --- Rows methods --- */

        protected IWebElement[] GetAllRows
        {
            get
            {
                // Body rows are collected across the whole rule surface; a rowIndex everywhere in
                // this class is a position in this array.
                return RuleSurface.FindElementsSafe(By.ClassName("tt-table__row")).ToArray();
            }
        }

        /* --- Cells methods --- */

        protected IWebElement[] GetAllPhraseCell(int rowIndex)
        {
            // Returns null rather than an empty array when rowIndex is past the last row, because
            // the null-conditional stops the chain at the missing row.
            return GetAllRows.ElementAtOrDefault(rowIndex)?.FindElementsSafe(By.ClassName("tt-table__col-phrase")).ToArray();
        }

        protected IWebElement[] GetAllCell(int rowIndex)
        {
            // Every td in the row regardless of class, so a colIndex handed to GetCell,
            // GetInlineEditor or ClickEditButtonForCell counts all cells of the row, not only
            // phrase cells or only output cells.
            return GetAllRows.ElementAtOrDefault(rowIndex)?.FindElementsSafe(By.TagName("td")).ToArray();
        }

        protected IWebElement GetPhraseCell(int rowIndex, int colIndex)
        {
            // Here colIndex counts only phrase cells of the row, unlike GetCell, which counts
            // every td.
            return GetAllPhraseCell(rowIndex).ElementAtOrDefault(colIndex);
        }

        protected IWebElement[] GetAllOutputCell(int rowIndex)
        {
            return GetAllRows.ElementAtOrDefault(rowIndex)?.FindElementsSafe(By.ClassName("tt-table__col-output")).ToArray();
        }

        protected IWebElement GetOutputCell(int rowIndex, int colIndex)
        {
            // The index counts output cells only: with three phrase cells and two outputs, the
            // second output is index 1 here but would be td index 4 for GetCell if no other cells
            // precede them.
            return GetAllOutputCell(rowIndex).ElementAtOrDefault(colIndex);
        }

        /* --- Add / remove row & column --- */

        private IWebElement AddColumnButton
        {
            get
            {
                // The add-column icon is looked up inside the header row, so AddColumn can only
                // click it while the header is rendered.
                return TruthTableHeader.FindElementSafe(By.ClassName("tt-table__add-phrase-icon"));
            }
        }

        private IWebElement AddRowLink
        {
            get
            {
                // Unlike the header icons, the add-row link is searched in the whole rule surface.
                return RuleSurface.FindElementSafe(By.ClassName("tt-table__btn-add-row"));
            }
        }

        private IWebElement AddOutputButton
        {
            get
            {
                return TruthTableHeader.FindElementSafe(By.ClassName("tt-table__add-output-icon"));
            }
        }


        protected IWebElement GetCell(int rowIndex, int colIndex)
        {
            // Polls with a five-second waitable driver until the row exists and has a td at
            // colIndex, so a cell that is still rendering is waited for instead of being missed at
            // once.
            return WebTestsHelper.GetWaitableDriver(_driver, 5).UntilWithoutTimeout(d => GetAllCell(rowIndex)?.ElementAtOrDefault(colIndex));
        }

        private IWebElement GetInlineEditor(int rowIndex, int colIndex)
        {
            // The inline editor inside the td at (rowIndex, colIndex); SetIntersectionValue,
            // AssertCellValue and the cell checks work on this element, not on the td itself.
            return GetCell(rowIndex, colIndex).FindElementSafe(By.ClassName("tt-inline-editor"));
        }

        private IWebElement GetDefaultResultRow
        {
            get
            {
                // The default result row has its own class, separate from the body rows that
                // GetAllRows collects; the default-result helpers below read only its output
                // cells.
                return RuleSurface.FindElementSafe(By.ClassName("tt-table__default-result-row"));
            }
        }

        private IWebElement[] GetAllDefaultResultCell
        {
            get
            {
                return GetDefaultResultRow.FindElementsSafe(By.ClassName("tt-table__col-output")).ToArray();
            }
        }

        private IWebElement GetDefaultResultCell(int index)
        {
            // Index counts the output cells of the default result row; yields null when the index
            // is past the last one.
            return GetAllDefaultResultCell.ElementAtOrDefault(index);
        }


        // Validation
        private IWebElement GetValidationOnHeader(int colIndex)
        {
            // The null-conditional makes a missing header column give null, which the header
            // validation waits treat as no icon.
            return GetAllHeaderPhraseColumn.ElementAtOrDefault(colIndex)?.FindElementSafe(By.ClassName("rule-validation"));
        }

        private IWebElement GetValidationOnCell(int rowIndex, int colIndex)
        {
            // Looks for a validation icon inside the phrase cell, the output cell or the
            // default-result cell; the Ensure methods poll these getters, treating null as absent.
            return GetPhraseCell(rowIndex, colIndex).FindElementSafe(By.ClassName("rule-validation"));
        }

        private IWebElement GetValidationOnResultCell(int rowIndex, int colIndex)
        {
            return GetOutputCell(rowIndex, colIndex).FindElementSafe(By.ClassName("rule-validation"));
        }

        private IWebElement GetValidationOnDefaultResultCell(int colIndex)
        {
            return GetDefaultResultCell(colIndex).FindElementSafe(By.ClassName("rule-validation"));
        }

        // Assert rows, columns, ...
        public void AssertColumnCount(int expectedCount)
        {
            // The flag is assigned inside the polled lambda, so after WaitUntil it holds the
            // result of the last poll; the failure message reads the count afresh, which may
            // differ from that poll.
            bool isMatched = false;
            WaitUntil(() => isMatched = GetAllHeaderColumn.Count().Equals(expectedCount),
                TimeSpan.FromSeconds(3));

            FrameworkUnitTestAssertion.Assert(isMatched, string.Format("Column count does not matched, expected: {0} and getting: {1}", expectedCount, GetAllHeaderColumn.Count()));
        }

        public void AssertRowCellCount(int rowIndex, int expectedCount)
        {
            bool isMatched = false;
            // Counts every td of the given row, phrase and output cells together, and waits up to
            // three seconds for the count to match.
            WaitUntil(() => isMatched = GetAllCell(rowIndex).Count().Equals(expectedCount), 
                TimeSpan.FromSeconds(3));

            FrameworkUnitTestAssertion.Assert(isMatched, string.Format("Column count does not matched, expected: {0} and getting: {1}", expectedCount, GetAllCell(rowIndex).Count()));
        }

        public void AssertTableCellCount(int expectedCount)
        {
            bool isMatched = false;
            int actualCount = 0;

            WaitUntil(() =>
            {
                // Takes the number of rows times the cells in the first row, so 3 rows with 4
                // cells in row 0 give 12; the product assumes every row has as many cells as row
                // 0.
                actualCount = GetAllRows.Count() * GetAllCell(0).Count();
                return isMatched = actualCount.Equals(expectedCount);
            },
                TimeSpan.FromSeconds(3));

            FrameworkUnitTestAssertion.Assert(isMatched, string.Format("Table Cells Count does not matched, expected: {0} and getting: {1}", expectedCount, actualCount));
        }

        public void AssertInputColumnCount(int expectedCount)
        {
            bool isMatched = false;
            // The count comes from phrase cells of the first body row, not from the header, so at
            // least one row must exist for it to match.
            WaitUntil(() => isMatched = GetAllPhraseCell(0).Count().Equals(expectedCount),
                TimeSpan.FromSeconds(3));

            FrameworkUnitTestAssertion.Assert(isMatched, string.Format("Input Column count does not matched, expected: {0} and getting: {1}", expectedCount, GetAllHeaderColumn.Count()));
        }

        public BaseTruthTableDesigner AddColumn()
        {
            // One click without waiting; callers that need the new column should follow with a
            // count or header Ensure method.
            AddColumnButton.Click();
            return this;
        }

        public BaseTruthTableDesigner RemoveColumn(int colIndex)
        {
            IWebElement condition = null;
            // Waits up to ten seconds for the phrase header at colIndex, then hovers it so its
            // remove icon shows; the icon is then looked up across the page by visibility, not
            // inside that header, so the hover must leave only this one visible.
            WaitUntil(() => (condition = GetAllHeaderPhraseColumn.ElementAtOrDefault(colIndex)) != null, TimeSpan.FromSeconds(10));

            condition.Hover();

            WaitableDriver.GetElementByCssSelector(".tt-result-remove:visible").Click();
            return this;
        }

        public BaseTruthTableDesigner AddRow()
        {
            // One click without waiting; AddRows adds the spinner wait between clicks.
            AddRowLink.Click();
            return this;
        }

        public BaseTruthTableDesigner AddRows(int count)
        {
            // Clicks once per count, waiting for the spinner after each so the next click hits a
            // settled table; AddRows(3) gives three clicks, while zero or a negative count clicks
            // nothing.
            for(int i = 1; i <= count; i++)
            {
                AddRow();
                WaitUntilSpinnerGone();
            }
            return this;
        }

        public BaseTruthTableDesigner RemoveRow(int rowIndex)
        {
            // Indexes the array directly, so an out-of-range rowIndex throws at once instead of
            // being waited for like the ElementAtOrDefault lookups.
            IWebElement rowHeader = GetAllRows[rowIndex].FindElementSafe(By.ClassName("tt-table__col-settings"));
            rowHeader.Click();
            string cssSelector = new CalloutLayer().SectionCssSelector;
            IWebElement calloutDiv = WaitableDriver.GetElementByCssSelector(cssSelector);
            // The first action link in the callout opened by the row settings cell is taken as the
            // remove action; it is hovered before the click, and the spinner wait lets the row
            // vanish before the next step.
            String rowRemoveLinkSelector = ".dpc-action-link:nth-child(1)" ;
            IWebElement rowRemoveLink = calloutDiv.FindElementSafe(By.CssSelector(rowRemoveLinkSelector));
            rowRemoveLink.Hover();
            rowRemoveLink.Click();
            this.WaitUntilSpinnerGone();
            return this;
        }

        public int GetTTElementNumber(string elementName)
        {
            // Prefixes the given selector with the table class and counts matches under
            // rootElement, for example "tr" becomes ".tt-table tr".
            return By.CssSelector(".tt-table " + elementName).FindElements(rootElement).Count();
        }

        public BaseTruthTableDesigner EnsureTTElementNumber(string elementName, int expectedNumber)
        {
            // Starts at -1, which no element count can equal, so the assertion fails if the poll
            // never managed to store a count.
            int number = -1;
            WaitableDriver.UntilWithoutTimeout(d => 
            {
                number = GetTTElementNumber(elementName);
                return expectedNumber == number;
            });
            FrameworkUnitTestAssertion.Assert(number == expectedNumber, "There are {0} of {1} instead of expected {2}", number, elementName, expectedNumber);
            return this;
        }

        public BaseTruthTableDesigner WaitExternalDataUpdating()
        {
            // Waits for the lock layer inside this designer's own selector, so a lock layer in
            // another open designer does not satisfy it.
            WebElementHelper.WaitUntilElementExists(WaitableDriver, $"{GetDesignerSelector(ruleId)} .tt-lock-layer");

            return this;
        }

        public BaseTruthTableDesigner EnsureHeaderValidation(int columnIndex, string validationMessage = "")
        {
            IWebElement validationIcon = null;
            // Waits up to ten seconds for an icon on the header; an empty or null message skips
            // the text check, so only the icon's presence is asserted.
            WaitUntil(() => (validationIcon = GetValidationOnHeader(columnIndex)) != null, TimeSpan.FromSeconds(10));
            
            FrameworkUnitTestAssertion.AssertNotNull(validationIcon, "Validation not found on header");

            if (!string.IsNullOrEmpty(validationMessage))
            {
                AssertValidationMessage(validationIcon, validationMessage);
            }

            return this;
        }

        public BaseTruthTableDesigner EnsureNoHeaderValidation(int columnIndex)
        {
            IWebElement validationIcon = null;
            WaitUntil(() => (validationIcon = GetValidationOnHeader(columnIndex)) == null, TimeSpan.FromSeconds(10));
            // The message argument is built before the assertion runs, so a leftover icon is
            // hovered to read its tooltip, while a null icon simply yields an empty string.
            FrameworkUnitTestAssertion.AssertIsNull(validationIcon, "There is validation: \"" + GetValidationMessage(validationIcon) + "\"");
            return this;
        }

        public BaseTruthTableDesigner EnsureExpectedValueValidation(int rowIndex, int columnIndex, BreakLevel breakLevel, string validationMessage = "")
        {
            IWebElement validationIcon = null;
            // Besides presence, the icon class must match breakLevel through
            // GetValidationIconClass, which accepts only Warning, so other levels end in an
            // exception rather than a failed check.
            WaitUntil(() => (validationIcon = GetValidationOnCell(rowIndex, columnIndex)) != null, TimeSpan.FromSeconds(5));

            FrameworkUnitTestAssertion.AssertNotNull(validationIcon, "Validation not found");

            AssertValidationIconType(validationIcon, breakLevel);

            if (!string.IsNullOrEmpty(validationMessage))
            {
                AssertValidationMessage(validationIcon, validationMessage);
            }

            return this;
        }

        public BaseTruthTableDesigner EnsureNoExpectedValueValidation(int rowIndex, int columnIndex)
        {
            IWebElement validationIcon = null;
            WaitUntil(() => (validationIcon = GetValidationOnCell(rowIndex, columnIndex)) == null, TimeSpan.FromSeconds(10));
            // AssertIsNull means an icon still in the DOM fails even when hidden, unlike the
            // result-cell check, which also accepts a hidden icon.
            FrameworkUnitTestAssertion.AssertIsNull(validationIcon, "There is validation: \"" + validationIcon?.GetAttribute("title") + "\"");
            return this;
        }

        public BaseTruthTableDesigner EnsureResultValidation(int rowIndex, int resultIndex, BreakLevel breakLevel, string validationMessage = "")
        {
            IWebElement validationIcon = null;
            // Same sequence as the expected-value check but against output cells, where
            // resultIndex counts outputs only, with a ten-second wait.
            WaitUntil(() => (validationIcon = GetValidationOnResultCell(rowIndex, resultIndex)) != null, TimeSpan.FromSeconds(10));

            FrameworkUnitTestAssertion.AssertNotNull(validationIcon, "Validation not found");

            AssertValidationIconType(validationIcon, breakLevel);

            if (!string.IsNullOrEmpty(validationMessage))
            {
                AssertValidationMessage(validationIcon, validationMessage);
            }

            return this;
        }

        public BaseTruthTableDesigner EnsureDefaultResultValidation(int resultIndex, BreakLevel breakLevel, string validationMessage = "")
        {
            IWebElement validationIcon = null;
            // Default-result variant; resultIndex counts output cells of the default result row,
            // and the wait is five seconds.
            WaitUntil(() => (validationIcon = GetValidationOnDefaultResultCell(resultIndex)) != null, TimeSpan.FromSeconds(5));

            FrameworkUnitTestAssertion.AssertNotNull(validationIcon, "Validation not found");

            AssertValidationIconType(validationIcon, breakLevel);

            if (!string.IsNullOrEmpty(validationMessage))
            {
                AssertValidationMessage(validationIcon, validationMessage);
            }

            return this;
        }

        // Whether not match outcome is or should be checkbox/none
        public BaseTruthTableDesigner ToggleNoMatchOutcome()
        {
            // Clicks the input inside the no-outcome button of the default result row, then sleeps
            // two seconds so the table can redraw before later lookups.
            IWebElement radioBtn = WaitableDriver.GetElementByCssSelector(GetDefaultResultRow, ".tt-table__btn-no-outcome input");
            radioBtn.Click();
            Thread.Sleep(TimeSpan.FromSeconds(2));

            return this;
        }

        public BaseTruthTableDesigner SetInlineResultValue(int rowIndex, int resultIndex, string value, string intersectionTextValueToAssert = null)
        {
            // Passes the output td itself to SetIntersectionValue, which must find its editable
            // value text inside it.
            IWebElement intersection = GetOutputCell(rowIndex, resultIndex);
            return SetIntersectionValue(intersection, value, intersectionTextValueToAssert);
        }

        public void EditInlineResultValue(int resultIndex)
        {
            // Works on the default result row's cell at resultIndex, not on a body row, and only
            // opens its edit button; nothing is typed.
            IWebElement intersection = GetDefaultResultCell(resultIndex);

            ClickEditButtonForCell(intersection);
        }

        public BaseTruthTableDesigner SetInlineDefaultResultValue(int resultIndex, string value, string intersectionTextValueToAssert = null)
        {
            // For the default row the inner inline editor element is handed on, while
            // SetInlineResultValue hands on the whole output cell.
            IWebElement intersection = GetDefaultResultCell(resultIndex).FindElementSafe(By.ClassName("tt-inline-editor"));
            return SetIntersectionValue(intersection, value, intersectionTextValueToAssert);
        }

        public BaseTruthTableDesigner EnsureNoResultValidation(int rowIndex, int columnIndex)
        {
            IWebElement validationIcon = null;
            WaitUntil(() => (validationIcon = GetValidationOnResultCell(rowIndex, columnIndex)) == null, TimeSpan.FromSeconds(10));

            // Passes when the icon is gone or still present but not displayed; the title attribute
            // feeds the failure message.
            FrameworkUnitTestAssertion.Assert(validationIcon == null || !validationIcon.Displayed, "There is validation: \"" + validationIcon?.GetAttribute("title") + "\"");
            return this;
        }

        public BaseTruthTableDesigner EnsureNoDefaultResultValidation(int resultIndex)
        {
            IWebElement validationIcon = null;
            WaitUntil(() => (validationIcon = GetValidationOnDefaultResultCell(resultIndex)) == null, TimeSpan.FromSeconds(10));

            FrameworkUnitTestAssertion.Assert(validationIcon == null || !validationIcon.Displayed, "There is validation: \"" + validationIcon?.GetAttribute("title") + "\"");
            return this;
        }

        public BaseTruthTableDesigner EnsureHeaderPhraseColumn(params string[] names)
        {
            bool isMatched = false;
            // Passes when every header text, with line breaks turned into spaces, appears in
            // names; names without a header do not fail it, so headers "a" against names "a","b"
            // pass, and no headers pass too.
            WaitUntil(() => isMatched = (GetAllHeaderPhraseColumn.Any(s => !names.Contains(s.Text.Replace("\r\n", " ")))) == false, TimeSpan.FromSeconds(10));

            FrameworkUnitTestAssertion.Assert(isMatched, 
                "Header Phrase does not matched, expected: " + string.Join(", ", names) + " and getting: " + 
                string.Join(", ", GetAllHeaderPhraseColumn.Select(s => s.Text)));
            return this;
        }

        public BaseTruthTableDesigner EnsureHeaderPhraseCount(int expectedCount)
        {
            bool isMatched = false;
            // Counts phrase header cells only, waiting up to ten seconds; output headers are not
            // included.
            WaitUntil(() => isMatched = GetAllHeaderPhraseColumn.Count().Equals(expectedCount), TimeSpan.FromSeconds(10));

            FrameworkUnitTestAssertion.Assert(isMatched, string.Format("Header Phrase count does not matched, expected: {0} and getting: {1}", expectedCount, GetAllHeaderPhraseColumn.Count()));
            return this;
        }

        public BaseTruthTableDesigner EnsureRowCount(int expectedCount)
        {
            bool isMatched = false;
            // Counts body rows only, so the default result row is not part of the expected number.
            WaitUntil(() => isMatched = GetAllRows.Count().Equals(expectedCount), TimeSpan.FromSeconds(10));

            FrameworkUnitTestAssertion.Assert(isMatched, string.Format("Row count does not matched, expected: {0} and getting: {1}", expectedCount, GetAllRows.Count()));
            return this;
        }

        public BaseTruthTableDesigner EnsureHeaderOutputCount(int expectedCount)
        {
            bool isMatched = false;
            // Counts output header cells, waiting up to ten seconds for the expected number.
            WaitUntil(() => isMatched = GetAllHeaderOutputColumn.Count().Equals(expectedCount), TimeSpan.FromSeconds(10));

            FrameworkUnitTestAssertion.Assert(isMatched, string.Format("Header Output count does not matched, expected: {0} and getting: {1}", expectedCount, GetAllHeaderOutputColumn.Count()));
            return this;
        }

        public BaseTruthTableDesigner EnsureResultCellCount(int resultCount)
        {
            bool isMatched = false;
            // Expected total is rows times the output cells in row 0, so 4 rows with 2 outputs
            // give 8; the failure message shows only row 0's output count.
            WaitUntil(() =>  isMatched = ((GetAllRows.Count() * GetAllOutputCell(0).Count()).Equals(resultCount)), 
                TimeSpan.FromSeconds(5));

            FrameworkUnitTestAssertion.Assert(isMatched, string.Format("Result cell count does not matched, expected: {0} and getting: {1}", resultCount,
                    GetAllOutputCell(0).Count()));
            return this;
        }

        public BaseTruthTableDesigner EnsurePhraseExpectedValue(int rowNumber, int phraseNumber, string expectedValue)
        {
            string cellValue = "";
            WaitUntil(() => {
                // Compares trimmed cell text exactly, polling up to ten seconds because the value
                // appears after the table re-renders.
                cellValue = GetPhraseCell(rowNumber, phraseNumber).Text.Trim();
                return cellValue == expectedValue;
            }, TimeSpan.FromSeconds(10));

            FrameworkUnitTestAssertion.AssertEqual(cellValue, expectedValue);
            return this;
        }

        public BaseTruthTableDesigner EnsureResultValue(int rowNumber, int resultNumber, string expectedResult)
        {
            // Reads the output cell once without waiting, so it suits only values already on
            // screen.
            FrameworkUnitTestAssertion.AssertEqual(GetOutputCell(rowNumber, resultNumber).Text.Trim(), expectedResult);
            return this;
        }

        private string GetSampleTextForCell(int rowNumber, int phraseNumber)
        {
            // The sample text is the title attribute of the rule step evaluation element;
            // FindElement throws when it is missing, which EnsureRuleStepEval catches and retries.
            IWebElement phrase = GetPhraseCell(rowNumber, phraseNumber);

            IWebElement ruleStepEval = phrase.FindElement(By.ClassName("dpc-rule-step-evaluation"));
            return ruleStepEval.GetAttribute("title").Trim();
        }

        public BaseTruthTableDesigner EditExternalData()
        {
            // Clicks the edit-report link on the lock layer; the helper receives the message for
            // when the link cannot be found.
            WebElementHelper.FindElementAndClickOnIt(WaitableDriver, _driver, ".tt-lock-layer .tt-lock-layer__edit-report",
                "Edit Report link is not found on designer dialog");

            return this;
        }

        public BaseTruthTableDesigner LoadMore()
        {
            // The load-more button is scoped to this designer's selector so another open
            // designer's button is not clicked.
            WebElementHelper.FindElementAndClickOnIt(WaitableDriver, _driver, GetDesignerSelector(ruleId) + " .tt-table__loadmore-row .tt-table__button-row-btn",
                "LoadMore button is not found on designer dialog");

            return this;
        }


        // Inline Editor
        internal BaseTruthTableDesigner SetIntersectionValue(int rowIndex, int colIndex, string value, string intersectionTextValueToAssert = null)
        {
            // Locates the inline editor by td position through GetCell, then uses the shared
            // typing routine below.
            IWebElement intersection = GetInlineEditor(rowIndex, colIndex);

            return SetIntersectionValue(intersection, value, intersectionTextValueToAssert);
        }

        private BaseTruthTableDesigner SetIntersectionValue(IWebElement intersection, string value, string intersectionTextValueToAssert = null)
        {
            // The length of the current editable text sets how many clear keystrokes are sent, for
            // example "12.5" gives 4; it is read before the click that opens editing.
            int charCount = WaitableDriver.GetElementByCssSelector(intersection, ".mrd-editable-value", true).Text.Length;
            intersection.Click();

            Actions actions = new Actions(_driver);
            // The keystrokes go to whatever holds focus after the click, so the click on the
            // intersection has to come first.
            KeyboardUtilities.SendClearInput(actions, charCount);

            Thread.Sleep(TimeSpan.FromSeconds(1));

            // An empty or null value skips typing, which leaves the cell cleared; the one-second
            // sleeps give the editor time between steps.
            if (!string.IsNullOrEmpty(value))
            {
                actions.SendKeys(value).Build().Perform();

                Thread.Sleep(TimeSpan.FromSeconds(1));
            }

            // A new Actions builder is used for the outside click, so the already performed typing
            // sequence is not replayed.
            actions = new Actions(_driver);
            MouseUtilities.ClickOutside(actions);

            Thread.Sleep(TimeSpan.FromSeconds(1));

            // The check uses Contains, so asserting "12" passes when the cell shows "12.5".
            if (intersectionTextValueToAssert != null)
                AssertCellValue(intersection, intersectionTextValueToAssert);

            return this;
        }

        private void AssertCellValue(IWebElement cell, string value)
        {
            bool isContains = false;
            WaitUntil(() => {
                // Finds the editable text afresh on each poll, so text redrawn inside the same
                // cell is picked up within the ten-second wait.
                IWebElement text = cell.FindElement(By.CssSelector(".mrd-editable-value"));
                return isContains = text.Text.Contains(value);
            }, TimeSpan.FromSeconds(10));

            FrameworkUnitTestAssertion.Assert(isContains, "Wrong Intersection Value");
        }

        // Add Constant to Cell features
        internal BaseTruthTableDesigner SetIntersectionConstantType(int rowIndex, int colIndex, string typeName, string cellValueToAssert = null)
        {
            // Opens the rule layer for the cell, clicks its pick button, then chooses the callout
            // action link whose text contains typeName, waiting for reloading around each step.
            IWebElement ruleBuilder = OpenRuleLayerForCell(rowIndex, colIndex);

            DesignerTestHelper.WaitReloading(_driver);

            WaitableDriver.GetElementByCssSelector(ruleBuilder, ".dpc-pick-button", true).Click();
            IWebElement calloutDiv = WaitableDriver.GetElementByCssSelector(new CalloutLayer().SectionCssSelector);
            WaitableDriver.GetElementByCssSelector(calloutDiv, ".dpc-action-link:contains(" + typeName + ")", true).Click();

            DesignerTestHelper.WaitReloading(_driver);

            CloseLayer(); // reset context

            DesignerTestHelper.WaitReloading(_driver);

            // The inline editor is fetched again instead of reusing ruleBuilder, because the cell
            // is redrawn after the layer closes.
            if (cellValueToAssert != null) AssertCellValue(GetInlineEditor(rowIndex, colIndex), cellValueToAssert);

            return this;
        }

        // Add Constant to Cell features
        internal BaseTruthTableDesigner SetIntersectionDateTimeValue(int rowIndex, int colIndex, DateTime value, string datalabel, string cellValueToAssert = null)
        {
            // Sets a date-and-time through the property grid field with the given data label
            // inside the opened rule builder layer, then closes it and re-reads the cell if asked.
            IWebElement ruleBuilder = OpenRuleLayerForCell(rowIndex, colIndex);
            BasePropertyGrid grid = new BasePropertyGrid(this, ruleBuilder);

            grid.SetDateTime(datalabel, value);

            DesignerTestHelper.WaitReloading(_driver);

            CloseLayer(); // reset context

            DesignerTestHelper.WaitReloading(_driver);

            if (cellValueToAssert != null) AssertCellValue(GetInlineEditor(rowIndex, colIndex), cellValueToAssert);

            return this;
        }

        internal BaseTruthTableDesigner SetIntersectionDateValue(int rowIndex, int colIndex, DateTime value, string datalabel, string cellValueToAssert = null)
        {
            // Same sequence as the date-and-time variant, but the grid's date-only setter is used
            // for the field.
            IWebElement ruleBuilder = OpenRuleLayerForCell(rowIndex, colIndex);
            BasePropertyGrid grid = new BasePropertyGrid(this, ruleBuilder);

            grid.SetDate(datalabel, value);

            DesignerTestHelper.WaitReloading(_driver);

            CloseLayer(); // reset context

            DesignerTestHelper.WaitReloading(_driver);

            if (cellValueToAssert != null) AssertCellValue(GetInlineEditor(rowIndex, colIndex), cellValueToAssert);

            return this;
        }

        protected IWebElement OpenRuleLayerForCell(int rowIndex, int colIndex)
        {
            // Clicks the cell's edit button, waits for reloading, and returns the rule builder
            // layer so callers can fill fields in it.
            ClickEditButtonForCell(rowIndex, colIndex);

            DesignerTestHelper.WaitReloading(_driver);
            return GetRuleBuilderLayer();
        }

        internal BaseTruthTableDesigner SpecifyBooleanValueCell(int rowIndex, int colIndex, bool value, string expectedCurrentText = "Value")
        {
            // The last argument is forwarded as the data label of the checkbox field, not compared
            // against the current cell text.
            SetBoolConstantToCell(rowIndex, colIndex, value, expectedCurrentText);

            return this;
        }

        public BaseTruthTableDesigner SetBoolConstantToCell(int rowIndex, int colIndex, bool value, string dataLabel = "Value")
        {
            // Switches the layer's dropdown to Constant, clears a null marker if shown, sets the
            // checkbox with the given label, then closes the layer.
            ClickEditButtonForCell(rowIndex, colIndex);

            WebElementHelper.SelectCommonDropdownItem(WaitableDriver, "Constant", GetRuleBuilderLayer());
            RemoveNullBtn();

            WebElementHelper.CheckPropertyEditorCheckBox(_driver, WaitableDriver, GetRuleBuilderLayer(), dataLabel, value);

            CloseLayer();

            return this;
        }

        public BaseTruthTableDesigner SelectOutputCellInputMappingType(int rowIndex, int colIndex, MappingType mappingType)
        {
            // Targets the output cell by output index, and the dropdown entry is the name of the
            // MappingType enum value.
            ClickEditButtonForCell(GetOutputCell(rowIndex, colIndex));

            WebElementHelper.SelectCommonDropdownItem(WaitableDriver, EnumUtility.GetName(typeof(MappingType), mappingType), GetRuleBuilderLayer());
            CloseLayer();

            return this;
        }

        public BaseTruthTableDesigner SetStringConstantToCell(int rowIndex, int colIndex, string value, string dataLabel = "value")
        {
            ClickEditButtonForCell(rowIndex, colIndex);

            WebElementHelper.SelectCommonDropdownItem(WaitableDriver, "Constant", GetRuleBuilderLayer());
            RemoveNullBtn();

            // Clears the string editor before setting the new text, and waits for the spinner
            // after closing so the saved value is rendered.
            BasePropertyGrid grid = new BasePropertyGrid(this, GetRuleBuilderLayer());
            StringEditor textBox = grid.GetEditorByDataLabel<StringEditor>(dataLabel);
            textBox.Clear();
            textBox.Text = value;

            CloseLayer();

            WaitUntilSpinnerGone();

            return this;
        }

        private void RemoveNullBtn()
        {
            // Uses a two-second waitable driver and checks the result for null, so a layer without
            // a null toggle is left as it is; when present, it is clicked through Actions.
            IWebElement nullItem = WebTestsHelper.GetWaitableDriver(_driver, 2).GetElementByCssSelector(".rule-layer:visible .null", false);
            if (nullItem != null)
            {
                Actions action = new Actions(_driver);
                action.Click(nullItem).Build().Perform();

            }
        }

        internal override BaseRuleDesignerPage AddOutputData(string name, string type = null)
        {
            IWebElement dialog = null;

            // Each pass clicks the add-output icon and looks for the dialog; any exception makes
            // the pass return false so the icon is clicked again on the next pass.
            WaitableDriver.UntilWithoutTimeout(d =>
            {
                try
                {
                    ClickOnAddOutputIcon();
                    dialog = WebElementHelper.GetDialogByTitle(WaitableDriver, "Add Output Data");

                    return true;
                }
                catch
                {
                    return false;
                }
            });

            // The dialog title is passed so SetUpOutputType fills the add dialog; EditOutputData
            // reuses it with the edit title.
            this.SetUpOutputType(name, type, "Add Output Data");

            DesignerTestHelper.WaitReloading(_driver);

            return this;
        }

        internal BaseRuleDesignerPage DeleteOutcome(string name)
        {
            // The lambda returns null to keep waiting and an empty string to stop, since any
            // non-null result ends Until.
            WaitableDriver.Until(d =>
            {
                Actions action = new Actions(d);
                // The header is chosen by text containment, so a name that is part of another
                // output's name can match that output too.
                IWebElement element = WaitableDriver.GetElementByCssSelector(rootElement, ".tt-header-result:contains('" + name + "')");
                if (element == null)
                    return null;
                action.MoveToElement(element).Build().Perform();
                IWebElement remove = WaitableDriver.GetElementByCssSelector(rootElement, ".tt-header-result:contains('" + name + "') .tt-result-remove");
                if (remove == null)
                    return null;
                remove.Click();
                return "";
            });

            return this;
        }

        internal void ClickOnAddOutputIcon()
        {
            AddOutputButton.Click();
        }

        internal override BaseRuleDesignerPage EditOutputData(string oldName, string newName, string type)
        {
            // Takes the first output header whose text contains oldName and hovers it to show the
            // edit icon; with no match nothing is clicked, yet SetUpOutputType still runs against
            // the edit dialog title.
            DoSafeFromStaling(() =>
            {
                IWebElement creator = rootElement.FindElementsSafe(By.ClassName("tt-header-result")).FirstOrDefault(s => s.Text.Contains(oldName));
                if (creator != null)
                {
                    creator.Hover();
                    WaitableDriver.GetElementByCssSelector(".tt-result-edit")?.Click();
                }
            });

            this.SetUpOutputType(newName, type, "Edit Output Data");

            DesignerTestHelper.WaitReloading(_driver);

            return this;
        }

        public BaseRuleDesignerPage RemoveOutput(int colIndex)
        {
            // Hands the output header at colIndex and the remove icon selector to DeleteOutput; an
            // out-of-range index gives a null header.
            this.DeleteOutput(GetAllHeaderOutputColumn.ElementAtOrDefault(colIndex), ".tt-result-remove");

            return this;
        }

        private IWebElement GetRemoveOutputIcon(int colIndex)
        {
            // Hovering the output header is what shows its remove icon; the lookup then uses a
            // two-second driver restricted to visible icons under rootElement.
            IWebElement header = GetAllHeaderOutputColumn.ElementAtOrDefault(colIndex);

            Actions action = new Actions(_driver);
            action.MoveToElement(header).Build().Perform();

            return WebTestsHelper.GetWaitableDriver(_driver, 2).GetElementByCssSelector(rootElement, ".tt-result-remove:visible");
        }

        internal void ClickEditButtonForCell(int rowIndex, int colIndex)
        {
            IWebElement cell = null;
            // Waits up to ten seconds for the td at (rowIndex, colIndex) before hovering it, so a
            // row still being added does not fail at once.
            WaitUntil(() => (cell = GetCell(rowIndex, colIndex)) != null, TimeSpan.FromSeconds(10));

            ClickEditButtonForCell(cell);
        }

        internal void ClickEditButtonForCell(IWebElement cell)
        {
            IWebElement editIcon = null;
            // Hovers on every pass because the edit icon only appears while the mouse is over the
            // cell; the pass succeeds once the icon is found, not stale and displayed.
            WaitUntil(() =>
            {
                // Hover over cell
                cell.Hover();

                // Click Eidt -- base on mouse hover on cell and click 
                editIcon = cell.FindElement(By.CssSelector(".tt-editable-text-item__button"));

                return editIcon != null && !editIcon.IsStale() && editIcon.Displayed;
            }, TimeSpan.FromSeconds(5));

            FrameworkUnitTestAssertion.AssertNotNull(editIcon, "Edit icon is not displaying after hovering on cell");

            editIcon.Click();
        }

        internal BaseTruthTableDesigner SpecifyResultCellStringValue(string resultName, int rowIndex , int colIndex, string value)
        {
            // Switches the cell's layer to Constant, clears the null marker when shown, then
            // writes the value into the text field named after resultName.
            ClickEditButtonForCell(rowIndex, colIndex);

            WebElementHelper.SelectCommonDropdownItem(WaitableDriver, "Constant", GetRuleBuilderLayer());

            IWebElement nullBtn = WebTestsHelper.GetWaitableDriver(_driver, 5).GetElementByCssSelector(".rule-layer:visible label.null");
            if (nullBtn != null)
                nullBtn.Click();

            // The field's data label is resultName plus "__constant", so "Score" gives
            // "Score__constant".
            IWebElement textBox = WebElementHelper.GetPropertyEditorTextInput(WaitableDriver, GetRuleBuilderLayer(), resultName + "__constant");
            if (textBox.GetAttribute("value") != value)
            {
                if (!string.IsNullOrEmpty(textBox.GetAttribute("value")))
                {
                    // Existing text is removed with Home followed by one Delete per character, so
                    // "abc" sends Home and three Deletes; a field that already holds value is left
                    // untouched.
                    WebElementHelper.SendKeysToPropertyEditorTextBox(WaitableDriver, GetRuleBuilderLayer(), resultName + "__constant", new string[] { Keys.Home }.Concat(textBox.GetAttribute("value").Select(v => Keys.Delete)).ToArray());
                }
                WebElementHelper.SendKeysToPropertyEditorTextBox(WaitableDriver, GetRuleBuilderLayer(), resultName + "__constant", new string[] { value });
            }

            CloseLayer();

            return this;
        }

        internal BaseTruthTableDesigner EnsureLinkAtCellHasText(int rowIndex, int colIndex, int linkNumber, string text, bool isHeader = false)
        {
            IWebElement textEdit = null;
            
            // Each pass pauses a second and succeeds only if the editable text element it found is
            // still not stale; any exception, such as a missing cell, returns false and retries.
            WaitableDriver.Until(driver =>
            {
                try
                {
                    IWebElement cell = GetInlineEditor(rowIndex, colIndex);

                    textEdit = cell.FindElement(By.CssSelector(".mrd-editable-value"));
                    Thread.Sleep(1000);
                    return !textEdit.IsStale();
                }
                catch
                {
                    return false;
                }
            });

            // The text check runs once after the wait and uses Contains, so a partial match
            // passes.
            bool isContains = textEdit.Text.Contains(text);
            FrameworkUnitTestAssertion.Assert(isContains, "Text not found");

            return this;
        }

        internal BaseTruthTableDesigner DeleteOutputCells(string name)
        {
            IWebElement headerCell = null;

            // Scans output headers for the first whose text item contains name; a header lacking a
            // text item throws, which restarts the whole scan on the next pass.
            WaitableDriver.Until(driver =>
            {
                try{
                    IWebElement[] cells = GetAllHeaderOutputColumn;
                    foreach (var cell in cells)
                    {
                        IWebElement item = cell.FindElement(By.CssSelector(".tt-text-item"));
                        if (item.Text.Contains(name))
                        {
                            headerCell = cell;
                            break;
                        }
                    }

                    return true;
                }
                catch
                {
                    return false;
                }
            });

            // When no header matched, headerCell is still null when handed to DeleteOutput; the
            // short sleep lets the table settle after removal.
            this.DeleteOutput(headerCell, ".tt-result-remove");
            Thread.Sleep(500);
            return this;
        }

        protected IWebElement GetAnchor(int colIndex, string assertText)
        {
            // The anchor's place depends on how many phrase items the header holds: with three the
            // anchor is item 1, otherwise item 0.
            IWebElement anchor = null;

            DoSafeFromStaling(() =>
            {
                WaitUntil(() =>
                {
                    IWebElement headerCell = GetHeaderCell(colIndex);
                    var headerItems = headerCell.FindElements(By.ClassName("tt-phrase-item"));
                    if (headerItems.Count() == 3)
                    {
                        anchor = headerItems.ElementAt(1);
                    }
                    else
                    {
                        anchor = headerItems.ElementAt(0);
                    }

                    if (anchor != null)
                    {
                        // A null assertText accepts any anchor text; otherwise polling continues
                        // until the text equals it exactly.
                        return assertText == null || String.Equals(anchor.Text, assertText);
                    }

                    return false;
                });
            });

            if (assertText != null)
            {
                FrameworkUnitTestAssertion.AssertEqual(anchor.Text, assertText, $"Anchor {colIndex}] has text '{anchor.Text}' instead of expected '{assertText}'");
            }

            return anchor;
        }

        private IWebElement GetVerb(int rowIndex, int colIndex, string assertText)
        {
            // With two phrase items the verb is item 1, with three it is item 2; any other count
            // throws inside the poll.
            IWebElement verb = null;

            DoSafeFromStaling(() =>
            {
                WaitUntil(() =>
                {
                    IWebElement headerCell = GetHeaderCell(colIndex);
                    var headerItems = headerCell.FindElements(By.ClassName("tt-phrase-item"));
                    if (headerItems.Count() == 2)
                    {
                        verb = headerItems.ElementAt(1);
                    }
                    else if (headerItems.Count() == 3)
                    {
                        verb = headerItems.ElementAt(2);
                    }
                    else
                    {
                        throw new Exception($"Incorrect phrase items count: {headerItems.Count()}.");
                    }

                    if (verb != null)
                    {
                        return assertText == null || String.Equals(verb.Text, assertText);
                    }

                    return false;
                });
            });

            if (assertText != null)
            {
                FrameworkUnitTestAssertion.AssertEqual(verb.Text, assertText, $"Verb [{rowIndex}, {colIndex}] has text '{verb.Text}' instead of expected '{assertText}'");
            }

            return verb;
        }

        protected IWebElement GetHeaderCell(int colIndex)
        {
            IWebElement headerCell = null;

            // Waits until a phrase header exists at colIndex and returns it; the anchor and verb
            // lookups start from this header.
            DoSafeFromStaling(() =>
            {
                WaitUntil(() =>
                {
                    headerCell = GetAllHeaderPhraseColumn.ElementAtOrDefault(colIndex);
                    return headerCell != null;
                });
            });

            return headerCell;
        }

        internal void AddAction(int rowIndex, int colIndex, string flowName)
        {
            IWebElement dialog = null;

            // Each pass finds the cell's add-action link, returning null to retry when missing;
            // once clicked, it hovers the Run Flow menu, chooses Pick and grabs the Pick Entity
            // dialog.
            WaitableDriver.Until(d =>
            {
                //get row data which we want to change

                IWebElement cell = this.GetCell(rowIndex, colIndex);
                IWebElement elemAction = WaitableDriver.GetElementByCssSelector(cell, ".outcome-action-list__add");
                if (elemAction == null)
                    return null;

                elemAction.Click();

                //Open callout of next window
                IWebElement menuAction = WaitableDriver.GetElementByCssSelector("span.Action-text-center:contains('Run Flow'):visible", true);
                Actions action = new Actions(_driver);
                action.MoveToElement(menuAction).Build().Perform();

                //select picker
                WaitableDriver.GetElementByCssSelector("span.Action-text-center:contains('Pick'):visible", true).Click();

                //site pick entity layer
                dialog = WebElementHelper.GetDialogByTitle(WaitableDriver, "Pick Entity");

                // Clicks the header matching flowName and then OK, retrying whenever either click
                // throws until both succeed.
                WaitableDriver.Until(p =>
                {
                    try
                    {
                        WaitableDriver.GetElementByCssSelector(".header span:contains('" + flowName + "'):visible", true).Click();
                        WaitableDriver.GetElementByCssSelector(dialog, "#btnOk", true).Click();
                        return true;
                    }
                    catch
                    {
                        return false;
                    }
                });
                // Returning the dialog ends the outer wait, since Until stops on a non-null
                // result.
                return dialog;
            });
        }

        public void AssertBoolCellValue(int rowIndex, int colIndex, bool value)
        {
            IWebElement checkbox = null;

            // Each pass pauses a second and succeeds only if the checkbox found in the inline
            // editor is not stale; exceptions return false so the lookup is retried.
            WaitableDriver.Until(driver =>
                {
                    try
                    {
                        IWebElement cell = GetInlineEditor(rowIndex, colIndex);

                        checkbox = cell.FindElement(By.CssSelector("input[type='checkbox']"));
                        bool isChecked = checkbox.Selected;
                        Thread.Sleep(1000);
                        return !checkbox.IsStale();
                    }
                    catch
                    {
                        return false;
                    }
                });
            
            // A missing or hidden checkbox fails explicitly with its cell position before the
            // checked state is compared.
            if (checkbox == null || !checkbox.Displayed)
                FrameworkUnitTestAssertion.AssertAlways($"Checkbox is not displayed in the cell with rowIndex: {rowIndex} and colIndex: {colIndex}");
            
            FrameworkUnitTestAssertion.AssertEqual(checkbox.Selected, value, $"Checkbox value does not matched in the cell with rowIndex: {rowIndex} and colIndex: {colIndex}. Expected value: {value} and actual value: {checkbox.Selected}");    
        }
        
        

        internal BaseTruthTableDesigner BuildSimpleColumn(int columnIndex, string path="check") // Hard coded as always check is true
        { 
            // Clicks the anchor on each pass until the rule builder layer is displayed, so a click
            // that landed before the layer could open is repeated.
            IWebElement ruleBuilder = null;
            DoSafeFromStaling(() =>
            {
                WaitUntil(() =>
                {
                    GetAnchor(columnIndex, null).Click();

                    ruleBuilder = GetRuleBuilderLayer();
                    return ruleBuilder != null && ruleBuilder.Displayed;
                });
            });

            // Pick "check" from "Anchor 0" dropdown. Bit hardcoded for now.
            SequentialPicker picker = new SequentialPicker(this, ruleBuilder);
            picker.SelectSequence(path);
            CloseLayer();

            //verify "check" has been set
            GetAnchor(columnIndex, path);

            ///Set verb to "is", since most common operator
            DoSafeFromStaling(() => GetVerb(0, columnIndex, null).Click());   //set up verb            
            SelectVerb("Is");
            CloseLayer();

            // Waits for the spinner so the verb text is read after the table re-renders.
            WaitUntilSpinnerGone();

            //verify "Verb" is "is"
            GetVerb(0, columnIndex, "is");
            return this;

        }

        internal TruthTableDebuggerPage RunDebuggerWithBooleanInput( string boolInputName, bool boolInputValue)
        {
            // Sets one boolean input on the unit tests page and returns the debugger page produced
            // by running the truth table.
            UnitTestsRunnerPage utRunner = OpenUnitTestsPage();
            utRunner.InputCheckBox(boolInputName, boolInputValue);
            return utRunner.RunTruthTable();
        }

        private void AssertValidationIconType(IWebElement element, BreakLevel breakLevel)
        {
            // The expected class comes from GetValidationIconClass, so only Warning produces a
            // class to compare; Fatal and other levels throw before the check.
            FrameworkUnitTestAssertion.Assert(element.HasClass(this.GetValidationIconClass(breakLevel)), "Expected classname " + this.GetValidationIconClass(breakLevel) + ", but got " + element.GetAttribute("class"));
        }

        private string GetValidationIconClass(BreakLevel breakLevel)
        {
            // Fatal has no icon class here and is rejected outright. Any level other than Warning
            // throws ArgumentException.
            if (breakLevel == BreakLevel.Fatal)
                throw new NotSupportedException($"{BreakLevel.Fatal} is not supported");

            if (breakLevel == BreakLevel.Warning)
                return "dp-warning-icon";

            throw new ArgumentException(nameof(breakLevel));
        }

        private void AssertValidationMessage(IWebElement validationIcon, string validationMessage)
        {
            // Waits up to 15 seconds for the tooltip text to contain the message, hovering the
            // icon on each read.
            bool hasValidation = false;
            WaitUntil(() => 
            {
                hasValidation = GetValidationMessage(validationIcon).Contains(validationMessage);
                return hasValidation;
            }, TimeSpan.FromSeconds(15));

            FrameworkUnitTestAssertion.Assert(hasValidation, "Validation does not matched, Expected message: \"" + validationMessage + "\", but got \"" + GetValidationMessage(validationIcon) + "\"");
        }

        private string GetValidationMessage(IWebElement validationIcon)
        {
            string validationMess = string.Empty;

            if (validationIcon != null)
            {
                // Hovering brings up the tooltip; its id comes from aria-describedby, and an empty
                // string is returned when the icon is null or no element has that id.
                validationIcon.Hover();
                string ariaDescribedBy = validationIcon.GetAttribute("aria-describedby");
                IWebElement ttElement = _driver.FindElementSafe(By.Id(ariaDescribedBy));
                if (ttElement != null) validationMess = ttElement.Text;
            }

            return validationMess;
        }

        public BaseTruthTableDesigner PickUnitTest(string name)
        {
            // The samples and unit tests tab must be open before the left sidebar's data samples
            // can pick a test.
            OpenSamplesAndUnitTestsTab();

            var dataSamples = LeftSideBar.DataSamples;
            dataSamples.PickUnitTest(name);

            return this;
        }

        public BaseTruthTableDesigner EnsureResultOfSample(int rowIndex, bool value)
        {
            IWebElement row = GetAllRows.ElementAtOrDefault(rowIndex);

            // The outcome picks the icon class, so true gives ".tt-table__col-evaluation
            // .tt-evaluation-cell__success-icon"; the row is checked once without waiting.
            string sampleResultClass = value ? ".tt-evaluation-cell__success-icon" : ".tt-evaluation-cell__failure-icon";
            string itsSelector = ".tt-table__col-evaluation " + sampleResultClass;

            IWebElement result = row.FindElementSafe(By.CssSelector(itsSelector));

            FrameworkUnitTestAssertion.AssertNotNull(result, "Result Sample does not match expected");

            return this;
        }

        public virtual BaseTruthTableDesigner EnsureRuleStepEval(int rowIndex, int colIndex, string expectedValue, bool expectedResult, int phraseIndex = 0)
        {
            string cellValue = "";
            WaitUntil(() =>
            {
                try
                {
                    // Polls the cell's sample text, and only when it equals expectedValue checks
                    // the row's outcome icon; any exception, including one from that row check,
                    // makes the poll return false and retry.
                    cellValue = GetSampleTextForCell(rowIndex, colIndex);
                    if (cellValue == expectedValue)
                    {
                        EnsureResultOfSample(rowIndex, expectedResult);
                        return true;
                    }
                    return false;
                }
                catch
                {
                    return false;
                }
            }, TimeSpan.FromSeconds(10));

            FrameworkUnitTestAssertion.AssertEqual(cellValue, expectedValue);

            return this;
        }

        public override bool CanEditOutputData()
        {
            // True only when the add-output icon exists and hovering the first output header shows
            // a remove icon; the check leaves the mouse over that header.
            return AddOutputButton != null && this.GetRemoveOutputIcon(0) != null;
        }

        public override void EnsureHasOutputs(params string[] outputs)
        {
            // Output names are the trimmed text items of the output headers; each expected output
            // must be among them, while extra outputs on the page do not fail the check.
            string[] GetAllOutputName = GetAllHeaderOutputColumn.Select(s => s.FindElementSafe(By.ClassName("tt-text-item")).Text.Trim()).ToArray();
            Array.ForEach(outputs, (output) => { FrameworkUnitTestAssertion.Assert(GetAllOutputName.Contains(output), "Output with name: " + output + " is not displayed"); });
        }
    }
}
