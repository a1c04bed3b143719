/*
 * Clicks the update button of an update-rule data trigger editor after polling until the button is
 * found and displayed.
 */
using JaltaTec.UnitTests.Web.Extenders;
using OpenQA.Selenium;

namespace JaltaTec.UnitTests.Web.PageModels.PropertyGrid.Editors
{
    public class UpdateRuleDataTriggerEditor : BaseEditor
    {
        public UpdateRuleDataTriggerEditor(BasePropertyGrid propertyGrid) : base(propertyGrid)
        { }

        public void UpdateInput()
        {
            IWebElement updateInput = null;
            WaitUntil(() =>
            {
                // The button is looked up again on each poll, so a field that re-renders during
                // the wait is picked up.
                updateInput = FieldContainer.FindElementSafe(By.ClassName("dpc-update-rule-data-trigger-editor__button"));
                return updateInput!=null && updateInput.Displayed;
            });
            updateInput.Click();
        }
    }
}
