// Stand-in for SeleniumExtras.WaitHelpers (not served): the wait conditions that the suite's tests pass
// to WebDriverWait.Until.
using System;
using OpenQA.Selenium;

namespace SeleniumExtras.WaitHelpers
{
	public static class ExpectedConditions
	{
		/// <summary>
		/// The element once it is shown and enabled; null (keep waiting) while it is not, or while the
		/// page has replaced it.
		/// </summary>
		public static Func<IWebDriver, IWebElement> ElementToBeClickable(IWebElement element)
		{
			return driver =>
			{
				try
				{
					return element != null && element.Displayed && element.Enabled ? element : null;
				}
				catch (StaleElementReferenceException)
				{
					return null;
				}
			};
		}
	}
}
