/*
 * Drives regular-expression flows through a browser and checks what each flow shows back. Each
 * test logs in, creates a 60-second wait, and calls GoToRegexFlow to run a named flow from the
 * report grid. PassTextboxValue then types an input and submits it, and an assert helper reads the
 * resulting label or list. AssertRegexMatchOperation chains two submissions with the form's
 * Previous button between them, so it depends on the flow returning to its input form. The helpers
 * share no fields: the wait object is passed along, and every element lookup goes through it.
 */
using OpenQA.Selenium;
using NUnit.Framework;
using System;
using OpenQA.Selenium.Remote;
using OpenQA.Selenium.Support.UI;
using TorveNor.Utilities.FrameworkUnitTests;
using JaltaTec.UnitTests.Web.Extenders;
using JaltaTec.UnitTests.Web.PageModels;
using JaltaTec.UnitTests.Web.PageModels.Report;
using JaltaTec.UnitTests.Web.PageModels.Dialogs;
using System.Threading;
using System.Linq;
using System.Collections.Generic;

namespace JaltaTec.UnitTests.Web
{
	[TestFixture]
	[FrameworkUnitTestCategory("Flow Controls", "Data", "Text", "Regular Expression")]
	public class RegularExpressionWebTest : BaseUnitTest
	{

		[Test]
		public void MatchAllOccurences()
		{
			WebTestRunner.LoginUserAndRunTest(driver =>
			{

				//Wait until default timeout 60 second
				WebDriverWait waitableDriver = new WebDriverWait(driver, TimeSpan.FromSeconds(60));

				// The flow name must match the row text in the report grid exactly, because
				// GoToRegexFlow finds the row to run by that text.
				GoToRegexFlow(waitableDriver, driver, "Regular Expression Flow", "#4d7f232d-f03a-43cd-b499-d7e6782d7ab7:visible");

				// The digits of this input, in order, are 1, 2, 5, 6 and 7, which is exactly the
				// list AssertAllRegexMatchValues expects, one entry per digit.
				PassTextboxValue(waitableDriver, "Dec12ci56on7s");
				AssertAllRegexMatchValues(waitableDriver);
			}, null, true, null, "admin@portal.example", "admin");
		}

		[Test]
		public void RegexMatch()
		{
			WebTestRunner.LoginUserAndRunTest(driver =>
			{

				//Wait until default timeout 60 second
				WebDriverWait waitableDriver = new WebDriverWait(driver, TimeSpan.FromSeconds(60));

				GoToRegexFlow(waitableDriver, driver, "Regex Match Flow", "#4d7f232d-f03a-43cd-b499-d7e6782d7ab7:visible");

				// Expects False for "Decisions" and True for "Decisions123", so the flow's pattern
				// must require the digits.
				AssertRegexMatchOperation(waitableDriver, "Decisions", "Decisions123");
			}, null, true, null, "admin@portal.example", "admin");
		}

		[Test]
		public void RegexReplace()
		{
			WebTestRunner.LoginUserAndRunTest(driver =>
			{

				//Wait until default timeout 60 second
				WebDriverWait waitableDriver = new WebDriverWait(driver, TimeSpan.FromSeconds(60));

				GoToRegexFlow(waitableDriver, driver, "Regex Replace Flow", "#4d7f232d-f03a-43cd-b499-d7e6782d7ab7:visible");

				PassTextboxValue(waitableDriver, "Decisions123");

				//Check string is replace after make a call to regex action
				var labelElement = waitableDriver.GetElementByCssSelector("section#69dbd693-3cd7-42fc-a0a8-d423cd715075 .silverLabel:visible");
				FrameworkUnitTestAssertion.AssertNotNull(labelElement, "Fail : Label element not found on the form.");
				// Each digit is replaced by one asterisk, so "Decisions123" must come back as
				// "Decisions***".
				FrameworkUnitTestAssertion.Assert(!string.IsNullOrEmpty(labelElement.Text) && labelElement.Text.Equals("Decisions***"), string.Format("Fail : Input text value does not replace. Expected is 'Decisions***' and actual is '{0}'.", labelElement.Text));
			}, null, true, null, "admin@portal.example", "admin");
		}

		[Test]
		public void RegexGetMatches()
		{
			WebTestRunner.LoginUserAndRunTest(driver =>
			{

				//Wait until default timeout 60 second
				WebDriverWait waitableDriver = new WebDriverWait(driver, TimeSpan.FromSeconds(60));

				GoToRegexFlow(waitableDriver, driver, "Regex Get Matches Flow", "#4d7f232d-f03a-43cd-b499-d7e6782d7ab7:visible");

				PassTextboxValue(waitableDriver, "Dec12ci56on7s");
				// Uses the same input and the same expected list as MatchAllOccurences, but runs a
				// different flow.
				AssertAllRegexMatchValues(waitableDriver);
			}, null, true, null, "admin@portal.example", "admin");
		}

		[Test]
		public void RegexGetMatchesAdvanced()
		{
			WebTestRunner.LoginUserAndRunTest(driver =>
			{

				//Wait until default timeout 60 second
				WebDriverWait waitableDriver = new WebDriverWait(driver, TimeSpan.FromSeconds(60));

				GoToRegexFlow(waitableDriver, driver, "Regex Get Matches Advanced Flow", "#ef014020-05a1-46e9-9667-54adc2773296:visible");

				// The input here is a multi-line text area rather than the shared textbox, so
				// PassTextboxValue cannot be used.
				var editControl = waitableDriver.GetElementByCssSelector("section#ad9c189a-9479-42bd-b5fc-6d127c855e12 .textArea:visible");
				FrameworkUnitTestAssertion.AssertNotNull(editControl, "Fail : Textblock control on form not found.");

				editControl.SendKeys("The man then told them.");
				// Enter splits the input into two lines, so the expected matches span both: "The",
				// "then" and "them" from the first line and "The" from the second.
				editControl.SendKeys(Keys.Enter);
				editControl.SendKeys("about The entire regex.");
				// A fixed pause gives the typed text time to settle before submitting, because
				// there is no value check here as there is in PassTextboxValue.
				Thread.Sleep(TimeSpan.FromSeconds(1.0));

				// The first element with the buttonControl class is taken as the submit button.
				IWebElement nextButton = waitableDriver.GetElementByCssSelector("button.buttonControl");
				FrameworkUnitTestAssertion.AssertNotNull(nextButton, "Fail : Button control on form does not found.");

				nextButton.Click();

				IWebElement nextForm = waitableDriver.GetElementByCssSelector(".form-surface-view:visible");
				FrameworkUnitTestAssertion.AssertNotNull(nextForm, "Unable to navigate to next form.");

				var listControlElement = waitableDriver.GetElementByCssSelector("section#3f8cf290-10f0-4bea-aaf3-94a500c9203a .SilverLinkList:visible");
				FrameworkUnitTestAssertion.AssertNotNull(listControlElement, "Fail : List control on form does not found.");

				List<string> expectedOccurencesList = new List<string>()
				{
					"The",
					"then",
					"them",
					"The"
				};

				// Each li item is one match. SequenceEqual compares by position, so an extra,
				// missing or reordered match fails the test.
				var listElements = new List<IWebElement>(listControlElement.FindElements(By.CssSelector("ul li")));

				List<string> actualOccurencesList = new List<string>();
				foreach (var element in listElements)
				{
					actualOccurencesList.Add(element.Text);
				}

				FrameworkUnitTestAssertion.Assert(expectedOccurencesList.SequenceEqual(actualOccurencesList), "Fail : Unable to fetch all occurrences from regex expression.");
			}, null, true, null, "admin@portal.example", "admin");
		}

		[Test]
		public void RegexDoesNotMatch()
		{
			WebTestRunner.LoginUserAndRunTest(driver =>
			{

				//Wait until default timeout 60 second
				WebDriverWait waitableDriver = new WebDriverWait(driver, TimeSpan.FromSeconds(60));

				GoToRegexFlow(waitableDriver, driver, "Regex Does Not Match Flow", "#4d7f232d-f03a-43cd-b499-d7e6782d7ab7:visible");

				// The inputs are the reverse of RegexMatch: "Decisions123" must give False and
				// "Decisions" must give True.
				AssertRegexMatchOperation(waitableDriver, "Decisions123", "Decisions");
			}, null, true, null, "admin@portal.example", "admin");
		}

		[Test]
		public void RegularExpressionWithFirstOccurence()
		{
			WebTestRunner.LoginUserAndRunTest(driver =>
			{

				//Wait until default timeout 60 second
				WebDriverWait waitableDriver = new WebDriverWait(driver, TimeSpan.FromSeconds(60));

				GoToRegexFlow(waitableDriver, driver, "Regular Expression First Occurence Flow", "#4d7f232d-f03a-43cd-b499-d7e6782d7ab7:visible");

				PassTextboxValue(waitableDriver, "Decisions123");

				//Assert regex action returns the first occurrence
				var labelElement = waitableDriver.GetElementByCssSelector("section#69dbd693-3cd7-42fc-a0a8-d423cd715075 .silverLabel:visible");
				FrameworkUnitTestAssertion.AssertNotNull(labelElement, "Fail : Label element not found on the form.");
				// "1" is the first digit in "Decisions123", so only the first match may be
				// reported.
				FrameworkUnitTestAssertion.Assert(!string.IsNullOrEmpty(labelElement.Text) && labelElement.Text.Equals("1"), string.Format("Fail : Input text first occurence value does not matched. Expected is '1' and actual is '{0}'.", labelElement.Text));
			}, null, true, null, "admin@portal.example", "admin");
		}

		[Test]
		public void RegularExpressionWithIgnoreCaseAndReplace()
		{
			WebTestRunner.LoginUserAndRunTest(driver =>
			{

				//Wait until default timeout 60 second
				WebDriverWait waitableDriver = new WebDriverWait(driver, TimeSpan.FromSeconds(60));

				GoToRegexFlow(waitableDriver, driver, "Regualr Expression Ignorecase Replace Flow", "#4d7f232d-f03a-43cd-b499-d7e6782d7ab7:visible");

				PassTextboxValue(waitableDriver, "The man then told them");

				//Assert regex action replaces the matches ignoring case
				var labelElement = waitableDriver.GetElementByCssSelector("section#69dbd693-3cd7-42fc-a0a8-d423cd715075 .silverLabel:visible");
				FrameworkUnitTestAssertion.AssertNotNull(labelElement, "Fail : Label element not found on the form.");
				// "The", "then" and "them" each become "*", which leaves "* man * told *".
				// Replacing the capital "The" along with the lowercase words shows that case is
				// ignored.
				FrameworkUnitTestAssertion.Assert(!string.IsNullOrEmpty(labelElement.Text) && labelElement.Text.Equals("* man * told *"), string.Format("Fail : Input text value does not replace. Expected is '* man * told *' and actual is '{0}'.", labelElement.Text));
			}, null, true, null, "admin@portal.example", "admin");
		}

		[Test]
		public void RegularExpressionWithIsMatchOperation()
		{
			WebTestRunner.LoginUserAndRunTest(driver =>
			{

				//Wait until default timeout 60 second
				WebDriverWait waitableDriver = new WebDriverWait(driver, TimeSpan.FromSeconds(60));

				GoToRegexFlow(waitableDriver, driver, "Regular Expression Is Match Flow", "#4d7f232d-f03a-43cd-b499-d7e6782d7ab7:visible");

				// Uses the same inputs and expectations as RegexMatch.
				AssertRegexMatchOperation(waitableDriver, "Decisions", "Decisions123");
			}, null, true, null, "admin@portal.example", "admin");
		}

		#region "Helper Methods"

		/// <summary>
		/// Opens the folder page in List view, switches its report viewer to Grid, runs the "Run
		/// Flow" action on the row named flowName, and then waits for the flow's form surface to
		/// become visible. The portal spinner wait is capped at 5 seconds, while element lookups
		/// use the caller's 60-second wait.
		/// </summary>
		private void GoToRegexFlow(WebDriverWait waitableDriver, RemoteWebDriver driver, string flowName, string containerId)
		{

			HomePage HomePage = new HomePage(driver, "5fa47d36-2638-11e6-814b-005056c00008", "List");
			HomePage.WaitForPortalSpinner(TimeSpan.FromSeconds(5));
			ReportViewerPart ReportViewer = HomePage.GetComponentByID<ReportViewerPart>("1f827b4a-a555-49e2-a601-98a1d346051e");
			ReportViewer.ReportViewer.ReportViewMode = ReportViewMode.Grid;
			// The spinner wait comes after the mode switch so the grid has loaded before its rows
			// are searched.
			ReportViewer.WaitUntilSpinnerGone();
			string strReportName = flowName;
			ReportViewer.ReportViewer.GridView.ExecuteActionForRow(strReportName, "Run Flow");

			FormDialog RegularExpressionFlowForm = new FormDialog(HomePage);
			var regularExpressionFlowElement = waitableDriver.GetElementByCssSelector(".form-surface-view:visible");
			// A visible form surface is the sign that the flow started, and this assertion fails
			// the test if the surface never appears.
			FrameworkUnitTestAssertion.AssertNotNull(regularExpressionFlowElement, "Unable to find form.");
		}


		/// <summary>
		/// Types textToPass into the shared textbox, confirms the page really holds that value,
		/// then clicks submit and waits for the next form. Callers rely on it ending on the result
		/// form.
		/// </summary>
		private void PassTextboxValue(WebDriverWait waitableDriver, string textToPass)
		{
			var textboxElement = waitableDriver.GetElementByCssSelector("section#14e220b3-9fbe-4154-bd6e-bb241262cc70 input[type='text']:visible");
			FrameworkUnitTestAssertion.AssertNotNull(textboxElement, "Fail : Textbox control on form not found.");

			textboxElement.SendKeys(textToPass);

			//expected value
			var textResult = waitableDriver.UntilWithoutTimeout((d) =>
			{
				IJavaScriptExecutor executor = d as IJavaScriptExecutor;

				if (executor != null)
				{
					// Reads the value through jQuery on the page rather than through the element,
					// so lost keystrokes show up as a mismatch.
					var inputValue = executor.ExecuteScript(string.Format("return $('section#14e220b3-9fbe-4154-bd6e-bb241262cc70  input[type=\"text\"]').val()"));

					if (Convert.ToString(inputValue) != textToPass)
					{
						//check whether element goes to stale or not
						textboxElement = waitableDriver.GetElementByCssSelector("section#14e220b3-9fbe-4154-bd6e-bb241262cc70 input[type='text']");
						textboxElement.Clear();
						textboxElement.SendKeys(textToPass);
						return null;
					}
					else
					{
						return "Value successfully passed to textbox control.";
					}
				}
				return null;
			});

			// textResult is null only when the value was never confirmed.
			FrameworkUnitTestAssertion.AssertNotNull(textResult, "Fail : Textbox value enterd successfully.");

			var checkButton = waitableDriver.GetElementByCssSelector("button.buttonControl");
			FrameworkUnitTestAssertion.AssertNotNull(checkButton, "Fail : Button control on form does not found.");

			checkButton.Click();
			var nextForm = waitableDriver.GetElementByCssSelector(".form-surface-view:visible");
			FrameworkUnitTestAssertion.AssertNotNull(nextForm, "Unable to navigate to the next form.");
		}

		/// <summary>
		/// Reads every item of the result list and requires exactly "1", "2", "5", "6", "7" in that
		/// order, the digits of "Dec12ci56on7s".
		/// </summary>
		private void AssertAllRegexMatchValues(WebDriverWait waitableDriver)
		{
			var listControlElement = waitableDriver.GetElementByCssSelector("section#3f8cf290-10f0-4bea-aaf3-94a500c9203a .SilverLinkList:visible");
			FrameworkUnitTestAssertion.AssertNotNull(listControlElement, "Fail : List control on form does not found.");

			List<string> expectedMatchList = new List<string>()
			{
				"1",
				"2",
				"5",
				"6",
				"7"
			};

			var listElements = new List<IWebElement>(listControlElement.FindElements(By.CssSelector("ul li")));

			List<string> actualMatchList = new List<string>();
			foreach (var element in listElements)
			{
				actualMatchList.Add(element.Text);
			}

			FrameworkUnitTestAssertion.Assert(expectedMatchList.SequenceEqual(actualMatchList), "Fail : Unable to fetch all occurrences from regex expression.");
		}

		/// <summary>
		/// Submits firstTexttValue and requires the result label to read False, goes back with the
		/// Previous button, then submits secondTextValue and requires True. Convert.ToBoolean
		/// accepts only "True" or "False", in any case, and throws on any other label text.
		/// </summary>
		private void AssertRegexMatchOperation(WebDriverWait waitableDriver, string firstTexttValue, string secondTextValue)
		{
			PassTextboxValue(waitableDriver, firstTexttValue);

			//Check Regex return false if text does not matched
			var labelElement = waitableDriver.GetElementByCssSelector("section#60e9c2d6-216c-49be-b3d6-7daf88f5709f .silverLabel:visible");
			FrameworkUnitTestAssertion.AssertNotNull(labelElement, "Fail : Label element not found on the form.");
			// An empty label leaves this at false, so the first check also passes when the label
			// is empty.
			bool booleanResult = false;
			if (!string.IsNullOrEmpty(labelElement.Text))
			{
				booleanResult = Convert.ToBoolean(labelElement.Text);
			}
			FrameworkUnitTestAssertion.Assert(booleanResult.Equals(false), string.Format("Fail : Regex match value does not matched. Expected is '{0}' and actual is '{1}'.", false, booleanResult));

			// Previous returns to the input form so that PassTextboxValue can find the textbox
			// again.
			var btnElement = waitableDriver.GetElementByCssSelector("section#f9c5a6d7-b47b-4795-9c51-020e6da98ebd button");
			FrameworkUnitTestAssertion.AssertNotNull(btnElement, "Fail : Previous button element not found on the form.");
			btnElement.Click();

			var nextForm = waitableDriver.GetElementByCssSelector(".form-surface-view:visible");
			FrameworkUnitTestAssertion.AssertNotNull(nextForm, "Unable to find form.");

			PassTextboxValue(waitableDriver, secondTextValue);

			//Check Regex return true if  text  matches
			labelElement = waitableDriver.GetElementByCssSelector("section#60e9c2d6-216c-49be-b3d6-7daf88f5709f .silverLabel:visible");
			FrameworkUnitTestAssertion.AssertNotNull(labelElement, "Fail : Label element not found on the form.");

			// booleanResult is not reset, so an empty label here keeps the earlier false and fails
			// the check.
			if (!string.IsNullOrEmpty(labelElement.Text))
			{
				booleanResult = Convert.ToBoolean(labelElement.Text);
			}
			FrameworkUnitTestAssertion.Assert(booleanResult.Equals(true), string.Format("Fail : Regex match value does not matched. Expected is '{0}' and actual is '{1}'.", true, booleanResult));
		}

		#endregion
	}
}
