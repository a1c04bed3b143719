/*
 * Page model for the visible autocomplete dropdown. Each call finds the list again, keeps only the
 * displayed menu-item wrappers and matches entries by exact text. Because nothing is cached, a
 * list that re-renders between calls is still handled.
 */
using TorveNor.Utilities.FrameworkUnitTests;
using JaltaTec.UnitTests.Web.Extenders;
using OpenQA.Selenium;
using System;
using System.Linq;
using JaltaTec.UnitTests.Web.PageModels.Action;

namespace JaltaTec.UnitTests.Web.PageModels.Common
{
	public class AutoCompleteList : BasePage
	{
		public AutoCompleteList(BasePage page) : base(page)
		{
		}

		private IWebElement List => GetElementByCss(".ui-autocomplete:visible");

		private IWebElement[] GetAllListItems()
		{
			// Returns null rather than an empty array when no list is found, because of the
			// null-conditional call.
			return List?.FindElementsSafe(By.ClassName("ui-menu-item-wrapper")).Where(g => g.Displayed).ToArray();
		}

		public bool IsListDisplayed(int timeout = 5)
		{
			bool result = false;
			// Result is set on every poll, so the method returns the outcome of the last check and
			// does not rely on the wait's own return value.
			WaitUntil(() => result = List != null && List.Displayed, TimeSpan.FromSeconds(timeout));
			return result;
		}

		private IWebElement GetItem(string item)
		{
			IWebElement itemValue = null;
			DoSafeFromStaling(() =>
			{
                // The first exact, case-sensitive match wins; the result is null when nothing
                // matches or no list is shown.
                itemValue = GetAllListItems()?.FirstOrDefault(i => i.Text == item);
            });
            return itemValue;
        }

        public bool HasItem(string item, int timeout = 10)
		{
			bool result = false;
            DoSafeFromStaling(() =>
			{
                WaitUntil(() => {
                    var ele = GetItem(item);
                    return (result = ele != null && ele.Displayed);
                }, TimeSpan.FromSeconds(timeout));
            });
            return result;
        }

		public void SelectItem(string item)
		{
			DoSafeFromStaling(() =>
			{
                // Expects the item to be present, because with no match GetItem gives null and the
                // click fails; HasItem is the check to run first.
                GetItem(item).Click();
            });
        }

        public void AssertItemsStyle(string cssProp, string value, string msg)
        {
            foreach (var item in GetAllListItems())
            {
                // Font family goes through HasFontFamily instead of an exact CSS comparison, so
                // cssProp "font-family" takes this branch while "color" goes to AssertCssValue.
                if (cssProp == "font-family")
                    FrameworkUnitTestAssertion.Assert(HasFontFamily(item, value), $"Message:{msg}, Expected Css Value '{value}', Found Css Value: '{item.GetCssValue("font-family")}'");
                else
                    AssertCssValue(item, cssProp, value, msg);
            }
        }
	}
}
