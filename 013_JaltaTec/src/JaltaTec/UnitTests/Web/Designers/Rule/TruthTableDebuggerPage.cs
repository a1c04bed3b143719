/*
 * Page model for the truth-table view of the rule debugger, used to assert row results and
 * per-cell step text. Table, row and cell lookups are run again on every access, so each check
 * reads the current page rather than cached elements. EnsureRuleStepEval polls a cell's text and,
 * once it matches, asserts that row's result through the row-level EnsureDebugResult; the other
 * overload counts result icons across the whole page by script.
 */
using System;
using System.Linq;
using JaltaTec.UnitTests.Web.Extenders;
using TorveNor.Utilities.FrameworkUnitTests;
using OpenQA.Selenium;
using OpenQA.Selenium.Remote;

namespace JaltaTec.UnitTests.Web.Designers.Rule
{
    public class TruthTableDebuggerPage : RuleDebuggerPage
    {
        public TruthTableDebuggerPage(RemoteWebDriver driver) : base(driver)
        {
        }

        /// <summary>
        /// Found again on each access, waiting with a limit of 10 inside DebuggerContent.
        /// </summary>
        IWebElement Table => DebuggerContent.FindElementSafeWithWait(By.ClassName("tt-table"), 10);

        IWebElement[] GetAllRows => Table?.FindElementsSafe(By.ClassName("tt-table__row")).ToArray();

        /// <summary>
        /// Yields null instead of throwing when the table or the requested row is absent.
        /// </summary>
        protected IWebElement[] GetAllPhraseCell(int rowIndex) => GetAllRows?.ElementAtOrDefault(rowIndex)
                ?.FindElementsSafe(By.ClassName("tt-table__col-phrase")).ToArray();

        string GetSampleTextForCell(int rowNumber, int colIndex, int phraseIndex)
        {
            var rowCell = GetAllPhraseCell(rowNumber)?.ElementAtOrDefault(colIndex);
            var sample = rowCell?.FindElementsSafe(By.ClassName("dpc-rule-step-evaluation"))
                .ElementAtOrDefault(phraseIndex);
            // Null when the row, column or phrase index finds nothing; otherwise the trimmed title
            // text of that evaluation step.
            return sample?.GetAttribute("title").Trim();
        }

        public TruthTableDebuggerPage EnsureDebugResult(params bool[] resultToCheck)
        {
            // Example: (true, false, true) expects 2 success icons and 1 failure icon, counted
            // over all rows on the page, not per row.
            var successNum = resultToCheck.Count(r => r);
            var failureNum = resultToCheck.Count(r => !r);

            EnsureScriptResultEqualsNumber("return $(\".tt-evaluation-cell__success-icon\").length", successNum, $"Expected {successNum} success results");
            EnsureScriptResultEqualsNumber("return $(\".tt-evaluation-cell__failure-icon\").length", failureNum, $"Expected {failureNum} failure results");
            return this;
        }

        public TruthTableDebuggerPage EnsureDebugResult(int rowIndex, bool expectedResult)
        {
            IWebElement statusElement;
            // Looks only for the icon of the expected outcome, so the assertion fails when that
            // icon is missing from the row.
            if (expectedResult)
                statusElement = GetAllRows.ElementAtOrDefault(rowIndex)
                .FindElementSafe(By.ClassName("tt-evaluation-cell__success-icon"));
            else
                statusElement = GetAllRows.ElementAtOrDefault(rowIndex)
                    .FindElementSafe(By.ClassName("tt-evaluation-cell__failure-icon"));

            FrameworkUnitTestAssertion.AssertNotNull(statusElement,
                $"Expected row with index {rowIndex} result is {expectedResult} but getting {!expectedResult}");

            return this;
        }

        public void EnsureRuleStepEval(int rowIndex, int colIndex, string expectedValue, bool expectedResult, int phraseIndex = 0)
        {
            var isMatched = false;
            var cellValue = "";
            
            // cellValue and isMatched sit outside the lambda so the final assertion can report the
            // last text read; the test is a substring match, so an expected "1" also matches "10".
            WaitUntil(() =>
            {
                cellValue = GetSampleTextForCell(rowIndex, colIndex, phraseIndex);
                if(!string.IsNullOrEmpty(cellValue))
                    isMatched = cellValue.Contains(expectedValue);

                // The row result is asserted from inside the poll, and only once the text has
                // matched.
                if (isMatched) 
                    EnsureDebugResult(rowIndex, expectedResult);

                return isMatched;
            }, TimeSpan.FromSeconds(10));

            // Reached with isMatched false when no matching text appeared within the 10-second
            // wait.
            FrameworkUnitTestAssertion.Assert(isMatched, $"RuleStepEval text does not matched, Expected: {expectedValue} but getting: {cellValue}");
        }
    }
}
