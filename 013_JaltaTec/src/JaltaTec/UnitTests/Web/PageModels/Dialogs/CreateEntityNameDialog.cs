/*
 * Models the dialog used to name a new element. It is located either by title or by its
 * registration wrapper body. The name input, type label and create button are looked up again on
 * every access, each with a 10-second wait. Validation messages are read from the field label,
 * which this class supplies as the ValidationContainer.
 */
using System;
using System.Threading;
using JaltaTec.UnitTests.Web.Extenders;
using JaltaTec.UnitTests.Web.PageModels.Validation;
using TorveNor.Utilities.FrameworkUnitTests;
using OpenQA.Selenium;

namespace JaltaTec.UnitTests.Web.PageModels.Dialogs
{
    public class CreateEntityNameDialog : Dialog
    {
        private IWebElement NameInput => ContainerElement.FindElementSafeWithWait(By.ClassName("dp-create-element__field-value"), 10);

        /// <summary>
        /// Supplying this container is what makes the inherited Validation provider usable here.
        /// The base property throws NotSupportedException.
        /// </summary>
        protected override IWebElement ValidationContainer => ContainerElement.FindElementSafeWithWait(By.ClassName("dp-create-element__field-label"), 10);

        public CreateEntityNameDialog(BasePage page, string dialogTitle)
            : base(page, dialogTitle, ".ui-dialog-content", false, false)
        {
        }

        /// <summary>
        /// Passes no title or container selector, so Dialog finds the wrapper body anywhere on the
        /// page and takes its enclosing .ui-dialog as the container.
        /// </summary>
        public CreateEntityNameDialog(BasePage basePage)
            : base(new DialogParameters {BasePage = basePage, BodyCssSelector = ".dp-create-element-registration-wrapper", CanMaximize = false, CanMinimize = false})
        {
        }

        public void ClearName()
        {
            NameInput.ClearValue();
        }

        public string Name
        {
            get => NameInput.GetAttribute("value");
            set
            {
                // Clearing first makes the new value replace the old one instead of being appended
                // to it. A fixed one-second pause follows the typing.
                ClearName();
                NameInput.SendKeys(value);
                Thread.Sleep(1000);
            }
        }

        public bool NameHasFocus => IsElementActiveWithWait(NameInput);

        public string Type => ContainerElement.FindElementSafeWithWait(By.ClassName("dp-create-element__info-name"), 10).Text;

        public void Create()
        {
            DoSafeFromStaling(() =>
            {
                // Clicks the first dp-button inside the dialog container.
                ContainerElement.FindElementSafeWithWait(By.ClassName("dp-button"), 10).Click();
            });
        }

        /// <summary>
        /// Relies on the ValidationContainer override. The default message is the one expected for
        /// an empty name.
        /// </summary>
        public void EnsureHasRequiredValidaion(string validationMessage = "Name cannot be empty")
        {
            FrameworkUnitTestAssertion.Assert(Validation.HasValidationWithMessage(validationMessage),
                $"'{validationMessage}' validation is not displayed if name is empty");
        }
    }
}
