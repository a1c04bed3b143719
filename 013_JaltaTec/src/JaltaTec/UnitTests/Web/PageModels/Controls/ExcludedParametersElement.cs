/*
 * Wraps the holder that opens the exclude-inputs dialog. It drives that dialog to exclude inputs,
 * and it checks exclusion first against the property grid and then in the dialog.
 */
using System.Linq;
using JaltaTec.UnitTests.Web.Extenders;
using JaltaTec.UnitTests.Web.PageModels.PropertyGrid;
using OpenQA.Selenium;

namespace JaltaTec.UnitTests.Web.PageModels.Controls
{
    public class ExcludedParametersElement : BasePage
    {
        private readonly IWebElement holder;

        public ExcludedParametersElement(BasePage parentPage, IWebElement holder) : base(parentPage)
        {
            this.holder = holder;
        }

        public void ExcludeInputs(params string[] inputs)
        {
            var dialog = OpenDialog();
            dialog.ExcludeInputs(inputs);
            dialog.ClickExclude();
        }

        public ExcludeParametersDialog OpenDialog()
        {
            // Opens the dialog through the "Ignore Inputs" link found among the holder's "dp-link"
            // elements.
            holder.FindElements(By.ClassName("dp-link")).FirstOrDefault(s => s.Text == "Ignore Inputs").Click();
            return new ExcludeParametersDialog(this);
        }

        public bool IsExcluded(BasePropertyGrid basePropertyGrid, params string[] inputs)
        {
            foreach (var input in inputs)
            {
                // An input that still has an editor in the grid counts as not excluded, so the
                // dialog is never opened in that case.
                if (basePropertyGrid.HasEditorByDataLabel(input)) return false;
            }

            return OpenDialog().IsExcluded(inputs);
        }
    }
}
