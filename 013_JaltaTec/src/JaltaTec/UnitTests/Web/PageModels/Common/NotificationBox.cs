/*
 * Page model for the notification box, whose elements are found across the whole page on every
 * access. Visibility checks poll using short inner waits. Closing repeats until the close button
 * is gone, and reading the text joins all popup messages into one string.
 */
using TorveNor.Utilities.FrameworkUnitTests;
using JaltaTec.UnitTests.Web.Extenders;
using OpenQA.Selenium;
using System;
using JaltaTec.UnitTests.Web.PageModels.Action;
using System.Collections.Generic;
using System.Linq;

namespace JaltaTec.UnitTests.Web.PageModels.Common
{
	public class NotificationBox : BaseSubPage
	{
		public NotificationBox(BasePage basePage) : base(basePage)
		{
		}

		private IWebElement Notification => _driver.FindElementSafe(By.Id("NotificationBox"));

		private IWebElement CloseNotificationButton => _driver.FindElementSafe(By.ClassName("closeall"));

		public ContextMenu NotificationSwitch()
		{
			WaitableDriver.GetElementById("NotificationSwitch", false).Click();
			ContextMenu contextMenu = new ContextMenu(_driver);
			// Fails the test when the context menu does not show up after the switch is clicked.
			FrameworkUnitTestAssertion.Assert(contextMenu.IsVisibleWithWait(), "Fail: Action menu does not found after click on the notification switch.");
			return contextMenu;
		}

		public NotificationBox WaitUntillNotificationDisplayed()
		{
			// Waits up to 60 seconds but ignores the outcome, so it does not fail when nothing
			// appears; it returns this so calls can be chained.
			IsNotificationVisible(60);
			return this;
		}

		public void CloseNotification()
		{
			CloseNotificationButton.Click();
		}

		public void CheckNotificationVisibility(bool expectedValue, int timeout = 5)
		{
			bool notification = false;
			WaitUntil(() =>
			{
				// Each poll gives the box up to 1 second to appear, and the outer timeout bounds
				// the total time.
				notification = IsNotificationVisible(1);
				return notification == expectedValue;
			}, TimeSpan.FromSeconds(timeout));
			FrameworkUnitTestAssertion.Assert(notification == expectedValue, $"Fail: Notification displayed value does not matched. Expected - '{expectedValue}' and actual - '{notification}'.");
		}

		public bool IsNotificationVisible(int timeout = 5)
		{
			bool isVisible = false;
			WaitUntil(() => { return isVisible = Notification != null && Notification.Displayed; }, TimeSpan.FromSeconds(timeout));
			return isVisible;
		}

		public void CheckAndCloseNotification(int secondsToWait = 5)
		{
			WaitUntil(() =>
			{
				if (IsNotificationVisible(1))
				{
					CloseNotification();
				}
				// Ends when the close button is hidden or missing from the DOM altogether.
				IWebElement closeButton = CloseNotificationButton;
				return closeButton == null || !closeButton.Displayed;
			}, TimeSpan.FromSeconds(secondsToWait));
		}

		public bool HasExpectedContent(string content)
		{
			CheckNotificationVisibility(true);
			return NotificationText.Contains(content);
		}

		public string NotificationText
		{
			get
			{
				List<string> list = new List<string>();
				list.AddRange(Notification.FindElementsSafe(By.ClassName("NotificationPOPUP")).Select(i => i.Text));
				// Popups are joined with commas, so messages "Saved" and "Done" become
				// "Saved,Done", and HasExpectedContent runs a substring match on that string.
				return string.Join(",", list);
			}
		}
	}

}
