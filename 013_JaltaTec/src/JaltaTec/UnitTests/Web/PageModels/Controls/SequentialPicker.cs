using System;
using System.Linq;
using OpenQA.Selenium;
using TorveNor.Utilities.FrameworkUnitTests;
using JaltaTec.UnitTests.Web.Extenders;

namespace JaltaTec.UnitTests.Web.PageModels.Controls
{
    /// <summary>
    /// The designers' sequential picker (its value box ".sequential-picker__value" and the list of
    /// items ".items-container .dp-combobox-item" it opens): data is picked one name after another.
    /// </summary>
    public class SequentialPicker : BaseSubPage
    {
        private readonly IWebElement container;

        public SequentialPicker(BasePage page, IWebElement container) : base(page)
        {
            this.container = container;
        }

        private IWebElement ValueBox => container.FindElementSafe(By.CssSelector(".sequential-picker__value"));

        private IWebElement[] Items => _driver.FindElements(By.CssSelector(".items-container .dp-combobox-item")).Where(i => i.Displayed).ToArray();

        private IWebElement FindItem(string name)
        {
            IWebElement item = null;
            WaitUntil(() =>
            {
                if (Items.Length == 0 && ValueBox != null && ValueBox.Displayed)
                    ValueBox.Click();
                item = Items.FirstOrDefault(i => i.Text.Trim().Equals(name, StringComparison.OrdinalIgnoreCase));
                return item != null;
            }, TimeSpan.FromSeconds(10));
            return item;
        }

        /// <summary>
        /// Picks the item of the name in the list the picker shows now.
        /// </summary>
        public SequentialPicker PickNext(string name)
        {
            IWebElement item = FindItem(name);
            FrameworkUnitTestAssertion.AssertNotNull(item, $"Fail: '{name}' is not offered by the sequential picker.");
            item.Click();
            return this;
        }

        /// <summary>
        /// Picks the names one after another.
        /// </summary>
        public SequentialPicker SelectSequence(params string[] path)
        {
            foreach (string name in path)
                PickNext(name);
            return this;
        }

        public void EnsureHasProperty(string name)
        {
            FrameworkUnitTestAssertion.AssertNotNull(FindItem(name), $"Fail: '{name}' is not offered by the sequential picker.");
        }

        /// <summary>
        /// Whether the picked sequence shows, at the position given (from 1), the name with its type
        /// (and as a list when isList).
        /// </summary>
        public bool SequenceContainsItem(int position, string name, string typeName, bool isList = false)
        {
            IWebElement piece = ValueBox?.FindElementsSafe(By.CssSelector("*")).Where(e => !string.IsNullOrWhiteSpace(e.Text)).ElementAtOrDefault(position - 1);
            if (piece == null || !piece.Text.Trim().StartsWith(name))
                return false;
            string type = piece.GetAttribute("title") ?? piece.Text;
            return type.Contains(typeName) && (!isList || type.Contains("List") || type.Contains("[]"));
        }
    }
}
