/*
 * Models a dialog that lists choices by title, each with its own choose button. Clicking a choice
 * either leaves the test to continue or builds the next dialog model of type T, then checks that
 * the new dialog's subtitle names the choice that was taken.
 */
using System;
using System.Linq;
using JaltaTec.UnitTests.Web;
using JaltaTec.UnitTests.Web.Extenders;
using JaltaTec.UnitTests.Web.PageModels.Dialogs;
using TorveNor.Utilities.FrameworkUnitTests;
using OpenQA.Selenium;

namespace Decisions.UnitTests.Web.PageModels.Dialogs
{
    public class EitherOrDialog : Dialog
    {
        /// <summary>
        /// Kept so Create&lt;T&gt; and Pick&lt;T&gt; can pass the same title to the dialog they
        /// construct.
        /// </summary>
        private readonly string dialogTitle;

        public EitherOrDialog(BasePage page, string dialogTitle) : base(page, dialogTitle, ".dpc-either-or-dialog__content", true, true)
        {
            this.dialogTitle = dialogTitle;
        }

        private IWebElement ChoiceListContainer => ContainerElement.FindElementSafe(By.ClassName("dpc-content-choice-list"));

        private IWebElement GetChoice(string title)
        {
            // The null-conditional chain returns null when the list is missing or no choice title
            // matches exactly.
            return ChoiceListContainer?.FindElementsSafe(By.ClassName("dpc-choice-item__title"))?.FirstOrDefault(s => s.Text.Equals(title));
        }

        private IWebElement GetCreateButton(string title)
        {
            IWebElement button = null;
            // Polls for up to 10 seconds for the choose button next to the titled choice; the
            // result is null if none appears.
            WaitUntil(() =>
            {
                button = GetChoice(title)?.FindSibling(".dpc-choice-item__choose");
                return button != null;
            }, TimeSpan.FromSeconds(10));
            return button;
        }

        public T Create<T>(string title = "Create New")
        {
            GetCreateButton(title).Click();
            WaitUntilSpinnerGone();
            // T needs a public constructor that takes this dialog and the title, and must be a
            // Dialog, since ContainerElement is read through an "as" cast.
            var page = (T)Activator.CreateInstance(typeof(T), this, dialogTitle);
            // For Create<X>() this expects the subtitle "Create New".
            HasSubTitle((page as Dialog).ContainerElement, title);
            return page;
        }
        public void Create(string title)
        {
            // Only clicks: no spinner wait and no subtitle check.
            GetCreateButton(title).Click();
        }

        public T Pick<T>(string title = "Pick Existing")
        {
            GetCreateButton(title).Click();
            WaitUntilSpinnerGone();
            var page = (T)Activator.CreateInstance(typeof(T), this, dialogTitle);
            HasSubTitle((page as Dialog).ContainerElement, title);
            return page;
        }

        public void HasSubTitle(IWebElement dialog, string subtitle)
        {
            // Compares the subtitle's title attribute, not its visible text.
            var actualSubtitle = dialog.FindElementSafe(By.ClassName("dpc-either-or-dialog__subtitle-text")).GetAttribute("title");
            FrameworkUnitTestAssertion.Assert(actualSubtitle.Equals(subtitle),
                $"Dialog should have subtitle {subtitle}");
        }

        public bool IsChoicePresent(string title)
        {
            return GetChoice(title) != null;
        }
    }
}
