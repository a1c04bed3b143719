/*
 * Page-model wrapper that lets tests read and assert on a label control found inside the control's
 * layout element. The text element and its container are looked up by CSS selector on every
 * access, and the queries and assertions work through those two lookups or directly on
 * ControlLayoutElement. Assertion methods throw FrameworkAssertion on a mismatch, while the Has/Is
 * methods return a bool for the caller to check.
 */
using System;
using JaltaTec.UnitTests.Web.Extenders;
using TorveNor.Utilities.FrameworkUnitTests;
using OpenQA.Selenium;
using Welnotec.Components;
using static JaltaTec.UnitTests.WebTestsHelper;
using TorveNor.Design.Properties;

namespace JaltaTec.UnitTests.Web.PageModels.Controls
{
	public class SilverLabel : BaseDataControl
	{
		public SilverLabel(BasePage page) : base(page)
		{
		}

		public SilverLabel(BasePage page, string componentId) : base(page, componentId)
		{
		}

		/// <summary>
		/// These are expression-bodied properties, so every read runs a new lookup instead of
		/// reusing an element found earlier.
		/// </summary>
		private IWebElement lblElement => _driver.GetWaitableDriver(5).GetElementByCssSelector(ControlLayoutElement, ".silverLabel", false);
		private IWebElement labelContainer => _driver.GetWaitableDriver(5).GetElementByCssSelector(ControlLayoutElement, ".silver-label-container", false);

		public string Text
		{
			get
			{
				return lblElement.Text;
			}
		}

		public void AssertUntilTextMatch(string expectedValue, string errorMessage, TimeSpan? wait = null)
		{
			// The wait's outcome is not inspected here; the text is read again below, so the
			// assertion holds whether the wait ended on a match or ran out.
			WaitUntil(()=>Text == expectedValue, wait);
			// Text is read again for the comparison and again for the message, so the reported
			// actual value is the latest one read.
			if (Text != expectedValue)
				throw new FrameworkAssertion($"Error: {errorMessage} Expected: {expectedValue} and actual:{Text}");
		}

		/// <summary>
		/// Advance over loaded.
		/// Label is not a field control, which doesn't work the same
		/// </summary>
		public override bool IsLoaded
		{
			get
			{
				return ControlLayoutElement != null;
			}
		}

		/// <summary>
		/// Expected to use when Label Position is left.
		/// </summary>
		/// <returns></returns>
		public bool HasLeftAsterisk()
		{
			return ControlLayoutElement.FindElementSafe(By.ClassName("label-asterisk-left")).HasClass("asterisk-visible");
		}

		/// <summary>
		/// Expected to use when Label Position is right.
		/// </summary>
		/// <returns></returns>
		public bool HasRightAsterisk()
		{
			return ControlLayoutElement.FindElementSafe(By.ClassName("label-asterisk-right")).HasClass("asterisk-visible");
		}

		public bool IsAsteriskVisible()
		{
			// Checks the first descendant whose id starts with "SilverLabel_", so it does not
			// depend on the label position, unlike the left and right checks above.
			return ControlLayoutElement.FindElementSafe(By.CssSelector("[id^=SilverLabel_]")).HasClass("asterisk-visible");
		}

		public bool IsCopyable()
		{
			return lblElement.HasClass("makeLabelSelectable");
		}

		public bool IsLabelTextWrapped()
		{
			return lblElement.GetCssValue("white-space") == "normal";
		}

		public override string GetValueViaJS()
		{
			var jsObj = (IJavaScriptExecutor)_driver;
			// Reads the DOM textContent through JavaScript, which can differ from Text because
			// WebDriver's Text returns only rendered, visible text.
			var val = jsObj.ExecuteScript("return arguments[0].textContent", lblElement).ToString();
			return val;
		}

		public void AssertHorizontalAlignment(LabelAlignment alignment) {
			// Alignment is judged from the label element's placement inside its container element,
			// not from the label alone.
			var isAligned = IsHorizontallyAligned(labelContainer, lblElement, alignment);
			if (!isAligned)
				throw new FrameworkAssertion($"Horizontal alignment is not working on SilverLabel. Expected alignment '{alignment}'");
		}
		
		public void AssertVerticalAlignment(LabelVerticalAlignment alignment) {
			var isAligned = IsVerticallyAligned(labelContainer, lblElement, alignment);
			if (!isAligned)
				throw new FrameworkAssertion($"Vertical alignment is not working on SilverLabel. Expected alignment '{alignment}'");
		}
		
		public void AssertLabelStyle(string css, string cssValue, string message) {
			AssertCssValue(lblElement, css, cssValue, message);
		}
		
		public void AssertLabelContainerStyle(string css, string cssValue, string message) {
			AssertCssValue(labelContainer, css, cssValue, message);
		}
		
		public bool HasFontFamily(string value)
		{
			return HasFontFamily(lblElement, value);
		}

		public bool IsSemantic()
		{
			// Counts as semantic only when GetLabel returns an element, that is, when a label tag
			// is found under the layout element.
			return GetLabel() != null;
		}
		
		private IWebElement GetLabel()
		{
			return ControlLayoutElement.FindElementSafe(By.TagName("label"));
		}
	}
}
