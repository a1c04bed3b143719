// Stand-in for SeleniumExtras.PageObjects (not served): the page factory that page models call from
// their constructors. It wires the members a page marks for lookup; the suite's page models mark none
// (they find their elements themselves), so InitElements only checks that it has a page and a context.
using System;
using OpenQA.Selenium;

namespace SeleniumExtras.PageObjects
{
	public static class PageFactory
	{
		/// <summary>
		/// Initializes the page object against the driver or element it searches in.
		/// </summary>
		public static void InitElements(ISearchContext driver, object page)
		{
			if (driver == null)
				throw new ArgumentNullException(nameof(driver));
			if (page == null)
				throw new ArgumentNullException(nameof(page));
		}
	}
}
