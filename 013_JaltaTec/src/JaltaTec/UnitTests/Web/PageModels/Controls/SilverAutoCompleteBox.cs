using System.Linq;
using TorveNor.Utilities.FrameworkUnitTests;
using JaltaTec.UnitTests.Web.Extenders;
using JaltaTec.UnitTests.Web.PageModels.Common;
using OpenQA.Selenium;

namespace JaltaTec.UnitTests.Web.PageModels.Controls {
    /// <summary>
    /// Auto-complete text box backed by a jQuery UI autocomplete; the suggestion list is created on
    /// first use.
    /// </summary>
    internal class SilverAutoCompleteBox : BaseTextInputControl {
        /// <summary>
        /// Defines the autoCompleteList.
        /// </summary>
        AutoCompleteList autoCompleteList = null;

        public SilverAutoCompleteBox(BasePage page) : base(page) {
        }

        public SilverAutoCompleteBox(BasePage page, string componentId) : base(page, componentId) {
        }

        /// <summary>
        /// Gets the AutoCompleteList object.
        /// </summary>
        private AutoCompleteList AutoCompleteList {
            get {
                if (autoCompleteList == null) autoCompleteList = new AutoCompleteList(basePage);
                return autoCompleteList;
            }
        }

        public override string CssSelector => ".autocomplatebox-main input[type='text']";

        /// <summary>
        /// Asserts style of auto-complete box.
        /// </summary>
        /// <param name="cssProp">css property.</param>
        /// <param name="value">expected value.</param>
        /// <param name="msg">assertion message</param>
        /// <param name="element">element on which value needs to assert</param>
        public void AssertStyle(string cssProp, string value, string msg, IWebElement element=null) {

            if (element != null)
            {
                AssertCssValue(element, cssProp, value, msg);
            }
            else
            {
                AssertCssValue(ControlLayoutElement, cssProp, value, msg);
            }

        }

        /// <summary>
        /// Asserts text box style.
        /// </summary>
        /// <param name="cssProp">css property.</param>
        /// <param name="value">expected value.</param>
        /// <param name="msg">assertion message.</param>
        public void AssertTextBoxStyle(string cssProp, string value, string msg) {
            // font-family goes through HasFontFamily instead of an exact comparison, because
            // computed font lists vary in quoting and fallbacks.
            if (cssProp.ToLower().Equals("font-family")) {
                if (!HasFontFamily(value))
                    throw new FrameworkAssertion($"Message:{msg}, Expected Css Value '{value}', Found Css Value: '{TxtBox.GetCssValue("font-family")}'");
            }
            else {
                AssertStyle(cssProp, value, msg, this.TxtBox);
            }
        }

        /// <summary>
        /// Asserts dropdown item style.
        /// </summary>
        /// <param name="searchString">search string.</param>
        /// <param name="cssProp">css property.</param>
        /// <param name="value">expected value.</param>
        /// <param name="msg">assertion message.</param>
        public void AssertDropDownItemsStyle(string searchString, string cssProp, string value, string msg) {
            // Setting Text triggers the search, so the suggestion list reflects searchString
            // before styles are checked.
            Text = searchString;
            AutoCompleteList.AssertItemsStyle(cssProp, value, msg);
        }

        /// <summary>
        /// Set text on auto-complete text box and auto-select item that get's highlighted.
        /// </summary>
        /// <param name="searchText">text needs to be set on auto-complete box.</param>
        /// <param name="itemToSelect">item which needs to select.</param>
        public void SearchAndSelect(string searchText, string itemToSelect = "") {
            // An empty or null itemToSelect means the item is selected by the search text itself.
            itemToSelect = string.IsNullOrEmpty(itemToSelect) ? searchText : itemToSelect;
            Text = searchText;
            FrameworkUnitTestAssertion.Assert(AutoCompleteList.HasItem(itemToSelect), "Fail: '" + itemToSelect + "' item is not present under auto complete list after entering text as '" + searchText + "' ");
            AutoCompleteList.SelectItem(itemToSelect);
        }

        /// <summary>
        /// check selcted item should has match with value passed by call.
        /// </summary>
        /// <param name="item">item to check.</param>
        /// <returns>true if match</returns>
        public bool HasSelected(string item) {
            //This method is so simple in case we care about not having other extra items in there
            return string.Equals(this.Text, item, System.StringComparison.OrdinalIgnoreCase);
        }

        public bool HasItems(params string[] items) {
            bool hasItems = false;
            foreach (string item in items) {
                // Retypes until the box holds exactly the item, because autocomplete can alter
                // typed text. Retyping stops once the wait times out.
                WaitUntil(() => {
                    Text = item;
                    return Text == item;
                }, System.TimeSpan.FromSeconds(5));

                // Stops at the first missing item. An empty array returns false.
                hasItems = AutoCompleteList.HasItem(item);
                if (!hasItems)
                {
                    break;
                }              

            }
            return hasItems;
        }

        public string[] Source()
        {
            // Reads the jQuery UI source option. Only array sources cast; a function source makes
            // the cast fail.
            return ((System.Collections.IEnumerable)_driver.ExecuteScript("return $(arguments[0]).autocomplete('option', 'source')", TxtBox)).Cast<object>().Select(x => x.ToString()).ToArray();
        }

        public bool IsLoaded()
        {
            bool isLoaded = false;
            WaitUntil(() => {
                return isLoaded = TxtBox.Displayed;
            }, System.TimeSpan.FromSeconds(5));

            return isLoaded;
        }
    }
}
