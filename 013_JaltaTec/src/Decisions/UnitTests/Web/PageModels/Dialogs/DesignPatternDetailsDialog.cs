/*
 * Wraps the dialog that shows one design pattern's details. Its methods check the title, the
 * listed inputs or the empty-inputs message, press the OK, Cancel or Choose Different Pattern
 * buttons, or open the pattern in the data designer. Each lookup queries the page again when it is
 * called, so nothing is cached between calls.
 */
using System;
using System.Linq;
using JaltaTec.UnitTests.Web;
using JaltaTec.UnitTests.Web.Extenders;
using JaltaTec.UnitTests.Web.PageModels.Dialogs;
using Decisions.UnitTests.Web.Designers.InputDataDesigner;
using TorveNor.Utilities.FrameworkUnitTests;
using OpenQA.Selenium;

namespace Decisions.UnitTests.Web.PageModels.Dialogs
{
    public class DesignPatternDetailsDialog : Dialog
    {
        public DesignPatternDetailsDialog(BasePage page, string dialogTitle, string bodySelector= ".dpc-pattern-details", bool canMaximize = false, bool canMinimize = false) 
            : base(page, dialogTitle, bodySelector, canMaximize, canMinimize)
        {
        }
        public void AssertInputs(params string[] inputs)
        {
            // Input cells are collected once and every expected name is searched among them, so
            // order does not matter and extra inputs shown in the dialog do not fail the check; an
            // empty argument list always passes.
            var inputRows = this.DialogBodyElement.FindElementsSafe(By.ClassName("dpc-pattern-details__input-cell")).ToArray();
            Array.ForEach(inputs, input =>
            {
                // The name must match the cell's text exactly, including case.
                var inputElemnt = inputRows.FirstOrDefault(s =>
                    s.FindElementSafe(By.ClassName("dpc-pattern-details__input-data-name")).Text
                        .Equals(input));
                FrameworkUnitTestAssertion.AssertNotNull(inputElemnt, "Input with Name: " + input + " is not present");
            });
        }
        /// <summary>
        /// Searches the whole container rather than the body, because the buttons sit outside the
        /// body; it is re-queried on each access.
        /// </summary>
        private IWebElement[] AllButtons => this.ContainerElement.FindElementsSafe(By.ClassName("dp-button")).ToArray();

        public void Ok()
        {
            // Button text is compared ignoring case, so "OK" and "Ok" both match.
            AllButtons.FirstOrDefault(x => x.Text.Equals("ok", StringComparison.OrdinalIgnoreCase)).Click();
        }
        public void Cancel()
        {
            AllButtons.FirstOrDefault(x => x.Text.Equals("cancel", StringComparison.OrdinalIgnoreCase)).Click();
        }
        public void ChooseDifferentPattern()
        {
            AllButtons.FirstOrDefault(x => x.Text.Equals("choose different pattern", StringComparison.OrdinalIgnoreCase)).Click();
        }
        public void AssertHasNoInputData()
        {
            var dialogBody = this.DialogBodyElement;
            var messageDiv = dialogBody.FindElementSafe(By.ClassName("dpc-pattern-details__no-input-data"));
            // All three conditions must hold: the element exists, it is visible, and its text is
            // exactly "No Input Data".
            FrameworkUnitTestAssertion.Assert( 
                messageDiv != null
                && messageDiv.Displayed
                && messageDiv.Text.Equals("No Input Data"),
                "Fail: Expected to have 'No Input Data' message");
        }
        public void EnsureDesignPatternName(string designPatternName)
        {
            // Waits with 10 for the title element, because it may render after the dialog opens.
            var actualDesignPatternName = this.DialogBodyElement.FindElementSafeWithWait(By.ClassName("dpc-pattern-details__title"),10)?.Text;
            var isNameMatching = actualDesignPatternName.Equals(designPatternName);
            FrameworkUnitTestAssertion.Assert( 
                isNameMatching,
                $"Design Pattern name does not matched, Expected: {designPatternName} and Getting: {actualDesignPatternName}");
        }

        public DataDesignerPage Edit()
        {
            this.DialogBodyElement.FindElementSafe(By.ClassName("dpc-pattern-details__edit-action")).Click();
            // The designer page model is created on the same driver after the click; it does not
            // wait here for the page to load.
            return new DataDesignerPage(_driver);
        }
    }
}
