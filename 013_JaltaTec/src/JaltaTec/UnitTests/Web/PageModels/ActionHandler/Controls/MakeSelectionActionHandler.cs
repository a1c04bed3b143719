using TorveNor.ServiceLayer.Actions.Common;
using OpenQA.Selenium;
using OpenQA.Selenium.Support.UI;
using System;
using System.Linq;
using JaltaTec.UnitTests.Web.Extenders;
using JaltaTec.UnitTests.Web.PageModels.PropertyGrid.Editors;
using TorveNor.Utilities.FrameworkUnitTests;

namespace JaltaTec.UnitTests.Web.PageModels.ActionHandler.Controls
{
	/// <summary>
	/// Page model for a "make selection" dialog whose option control depends on the selection type
	/// passed in.
	/// </summary>
	public class MakeSelectionActionHandler : BaseActionHandler
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="MakeSelectionActionHandler"/> class.
		/// </summary>
		/// <param name="page">The page.</param>
		/// <param name="selectionType">Type of the selection.</param>
		/// <param name="dialogTitle">The dialog title.</param>
		public MakeSelectionActionHandler(BasePage page, MakeSelectionType selectionType, string dialogTitle = "Change State") : base(page, dialogTitle)
		{
            // Any type other than Dropdown or List falls through to a radio group.
            switch (selectionType)
            {
                case MakeSelectionType.DropDown:
                    // Only the dropdown needs the page, because it wraps a combo box control.
                    Selector = new DropDown(page, handlerHolder);
                    break;
                case MakeSelectionType.ListBox:
                    Selector = new ListBox(handlerHolder);
                    break;
                default:
                    Selector = new RadioGroup(handlerHolder);
                    break;
            }
		}

        /// <summary>
        /// Tests pick options through this object rather than through the handler.
        /// </summary>
        public BaseMakeSelection Selector { get; set; }
    }

    /// <summary>
	/// The base for selection controls
	/// </summary>
	public abstract class BaseMakeSelection
    {
        /// <summary>
        /// The handler holder element
        /// </summary>
        protected IWebElement handlerHolder;

		/// <summary>
		/// Initializes a new instance of the <see cref="BaseMakeSelection"/> class.
		/// </summary>
		/// <param name="parentElement">The parent element.</param>
		public BaseMakeSelection(IWebElement parentElement)
        {
            // All option lookups search inside this element only, not the whole page.
            this.handlerHolder = parentElement;
        }

        /// <summary>
        /// The By used to get to each individual element to select from
        /// </summary>
        protected virtual By OptionsSelector { get; set; }

        /// <summary>
        /// gets the currently selected option for this selection
        /// </summary>
        public virtual string SelectedOption { get; }

        /// <summary>
        /// Selection options
        /// </summary>
        protected IWebElement[] SelectionOptions => handlerHolder.FindElementsSafe(OptionsSelector).ToArray();

        /// <summary>
        /// Selection options Count
        /// </summary>
        public int SelectionOptionsCount => SelectionOptions.Count();

		/// <summary>
		/// The way to get the value of a specific selection option
		/// </summary>
		/// <param name="container">The container.</param>
		/// <returns></returns>
		protected abstract string GetValue(IWebElement container);

		/// <summary>
		/// Gets the selection option.
		/// </summary>
		/// <param name="option">The option.</param>
		/// <returns></returns>
		private IWebElement GetSelectionOption(string option)
        {
            // Matches on exact text, so stray whitespace or different casing gives no match and
            // returns null.
            return SelectionOptions.FirstOrDefault(t => GetValue(t) == option);
        }

        /// <summary>
        /// Hases the selection option.
        /// </summary>
        /// <param name="option">The option.</param>
        /// <returns></returns>
        public bool HasSelectionOption(string option)
        {
            // Checks for null first because reading Displayed on a missing element would throw.
            return (GetSelectionOption(option) != null && GetSelectionOption(option).Displayed);
        }

        /// <summary>
        /// Selects the option.
        /// </summary>
        /// <param name="itemToSelect">The item to select.</param>
        public virtual void SelectOption(string itemToSelect)
        {
            // Returns null when no option has that exact value, which the assertion below reports.
            var targetElement = GetSelectionOption(itemToSelect);
            // Fails with the option name instead of letting the Click throw a null reference.
            FrameworkUnitTestAssertion.AssertNotNull(targetElement, "Option: " + itemToSelect + " is not present in the list");
            // The click is the selection, so no confirm step is needed here.
            targetElement.Click();
        }

        /// <summary>
        /// Selects the option by index.
        /// </summary>
        /// <param name="index">The index.</param>
        public void SelectOptionByIndex(int index)
        {
            // The index is zero based and follows the order of the options on the page. An index
            // out of range throws IndexOutOfRangeException.
            SelectionOptions[index].Click();
        }
    }


    /// <summary>
    /// Represents a Dropdown to select items from
    /// </summary>
    /// <seealso cref="JaltaTec.UnitTests.Web.PageModels.ActionHandler.Controls.BaseMakeSelection" />
    internal class DropDown : BaseMakeSelection
    {
        /// <summary>
        /// Selection and value reading go through this combo box, not through the option search in
        /// the base class.
        /// </summary>
        protected CommonComboBox commonCombo;

        public DropDown(BasePage page, IWebElement parentElement) : base(parentElement)
        {
            commonCombo = new CommonComboBox(page, parentElement);
        }

        /// <summary>
        /// Reads the combo box value rather than searching option elements.
        /// </summary>
        public override string SelectedOption => commonCombo.Value;

        /// <summary>
        /// Opens the list first, because the items can only be picked once the list is shown.
        /// </summary>
        public override void SelectOption(string itemToSelect)
        {
            commonCombo.ClickOnArrowIcon();
            commonCombo.SelectItem(itemToSelect, false);
        }

        /// <summary>
        /// The base lookups call this, so HasSelectionOption and the text-based SelectOption from
        /// the base class cannot be used on a dropdown.
        /// </summary>
        protected override string GetValue(IWebElement container)
        {
            throw new NotSupportedException();
        }
    }

    /// <summary>
    /// Represents a Radio Group of items to select from
    /// </summary>
    internal class RadioGroup : BaseMakeSelection
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="RadioGroup"/> class.
        /// </summary>
        /// <param name="parentElement">The parent element.</param>
        public RadioGroup(IWebElement parentElement) : base(parentElement)
        {
            // none
        }

        /// <summary>
        /// The By used to get to each individual element to select from
        /// </summary>
        protected override By OptionsSelector => By.ClassName("radiobox");

        /// <summary>
        /// gets the currently selected option for this selection
        /// </summary>
        public override string SelectedOption => handlerHolder.FindElementSafe(By.ClassName("active")).Text.Trim();

		/// <summary>
		/// The way to get the value of a specific selection option
		/// </summary>
		/// <param name="container">The container.</param>
		/// <returns></returns>
		protected override string GetValue(IWebElement container) => container?.FindElement(By.ClassName("Action-text-center")).Text;
    }

	/// <summary>
	/// Represents a set of selections as Options in an HTML select element
	/// </summary>
	/// <seealso cref="JaltaTec.UnitTests.Web.PageModels.ActionHandler.Controls.BaseMakeSelection" />
	internal class ListBox : BaseMakeSelection
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ListBox"/> class.
        /// </summary>
        /// <param name="parentElement">The parent element.</param>
        public ListBox(IWebElement parentElement) : base(parentElement)
        {
            // none
        }

        /// <summary>
        /// The By used to get to each individual element to select from
        /// </summary>
        protected override By OptionsSelector => By.TagName("option");

        /// <summary>
        /// gets the currently selected option for this selection
        /// </summary>
        public override string SelectedOption => SelectionOptions.First(x => x.GetAttribute("selected") != null).Text;

		/// <summary>
		/// The way to get the value of a specific selection option
		/// </summary>
		/// <param name="container">The container.</param>
		/// <returns></returns>
		protected override string GetValue(IWebElement container) => container?.Text;
    }
}
