using TorveNor.Utilities.FrameworkUnitTests;
using JaltaTec.UnitTests.Web.Extenders;
using OpenQA.Selenium;

namespace JaltaTec.UnitTests.Web.PageModels.PropertyGrid.Editors
{
    /// <summary>
    /// Time picker editor; the holder element is looked up fresh on each access, while the combo
    /// box wrapper is built once and reused.
    /// </summary>
    public class TimePickerEditor : BaseEditor
    {
        private CommonComboBox comboBox;

        public TimePickerEditor(BasePropertyGrid propertyGrid) : base(propertyGrid)
        {
        }

        /// <summary>
        /// Return time picker holder element
        /// </summary>
        private IWebElement TimePickerHolder => FieldContainer.FindElementSafe(By.ClassName("dpc-time-picker"));

        /// <summary>
        /// Clicks on the time pick icon holder to open selection popup
        /// </summary>
        public void ClickOnClockIcon()
        {
            TimePickerHolder.FindElementSafe(By.ClassName("dpc-time-picker__icon")).Click();
        }

        /// <summary>
        /// Returns the active combo box element
        /// </summary>
        public CommonComboBox ComboBox
        {
            get
            {
                // Created on first use and cached, so later calls get the same wrapper bound to
                // the holder found at that time.
                if (comboBox == null) comboBox = new CommonComboBox(this, TimePickerHolder);
                return comboBox;
            }
        }
    }
}
