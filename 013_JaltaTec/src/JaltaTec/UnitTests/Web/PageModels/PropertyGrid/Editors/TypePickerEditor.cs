using JaltaTec.UnitTests.Web.PageModels.Controls;
using OpenQA.Selenium;
using System.Linq;

namespace JaltaTec.UnitTests.Web.PageModels.PropertyGrid.Editors
{
    public class TypePickerEditor : BaseEditor
    {
        private ComboBoxPageElement comboBox = null;

        public TypePickerEditor(BasePropertyGrid propertyGrid) : base(propertyGrid)
        {
        }

        /// <summary>
        /// Returns the combo box element managed by the current editor
        /// </summary>
        public ComboBoxPageElement ComboBox
        {
            get
            {
                if (comboBox == null) comboBox = new ComboBoxPageElement(this, FieldContainer);
                return comboBox;
            }
        }

        /// <summary>
        /// Return the list element if its displayed
        /// </summary>
        private IWebElement List => _driver.FindElements(By.ClassName("dp-popup-layer__combobox"))?.FirstOrDefault(s => s.Displayed);

        /// <summary>
        /// Returns true if the list is open, waits for 10 seconds by default
        /// </summary>
        /// <param name="timeout">Time to wait in seconds</param>
        public bool IsListOpen(int timeout = 10)
        {
            bool result = false;
            // The assignment inside the lambda keeps the last check, so false is returned when the
            // timeout passes with no visible list.
            WaitUntil(() => result = List != null, System.TimeSpan.FromSeconds(timeout));
            return result;
        }

        /// <summary>
        /// Opens the list by clicking on its drop down button
        /// </summary>
        public TreeView OpenList()
        {
            // Skips clicking when a list is already visible, since another click could close it.
            if (List == null)
            {
                WaitUntil(() =>
                {
                    // Clicks again on each retry until a list shows, which covers clicks made
                    // before the editor reacts.
                    ComboBox.ClickOnArrowButton();
                    return List != null;
                });
            }

            // List is queried again here, so the popup passed on is whichever one is visible at
            // that moment.
            return new TreeView(_driver, List, false, false);
        }
    }
}
