/*
 * Adds a BasePage extension that builds a CreateEntityDialog for the dialog with the given title,
 * so tests can reach it from any page.
 */
using OpenQA.Selenium;

namespace JaltaTec.UnitTests.Web.PageModels.Dialogs
{
    public static class CreateEntityDialogExtentions
    {
        public static CreateEntityDialog GetCreateEntityDialog(this BasePage page, string dialogTitle)
        {
            return new CreateEntityDialog(page, dialogTitle);
        }
    }
}
