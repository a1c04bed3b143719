/*
 * Page model for a color picker control in web UI tests. It treats the control as a text input and
 * adds the preview swatch and the edit, pick and clear buttons. The picker root is found once, in
 * the constructor, inside the control's layout element. Each button is looked up again under that
 * root on every access, so each property reflects the current page. Each Is…Displayed check
 * returns false when the element is missing instead of reading Displayed on null.
 */
using JaltaTec.UnitTests.Web.Extenders;
using JaltaTec.UnitTests.Web.PageModels.Controls;
using OpenQA.Selenium;

namespace Decisions.UnitTests.Web.PageModels.Controls
{
	public class ColorPicker : BaseTextInputControl
    {
		public override string CssSelector => ".dp-color-picker-control__input";
		private IWebElement colorPicker = null;
		public ColorPicker(JaltaTec.UnitTests.Web.BasePage page, string componentId) : base(page, componentId)
		{
			this.colorPicker = this.FindElementByCss(this.ControlLayoutElement, ".dp-color-picker-control",true);
		}
		public bool IsTextBoxDisplayed
		{
			get => TxtBox != null && TxtBox.Displayed;
		}

		IWebElement PreviewColor
		{
			get => colorPicker.FindElementSafe(By.ClassName("PreviewColor"));
		}

		public void ClickOnPreviewColor()
		{
			PreviewColor.Click();
		}

		public void AssertPreviewColor(string colorRGBAValue, string faillMessage = null, int timeout = 10)
		{
			this.AssertCssValue(PreviewColor, "background-color", colorRGBAValue, faillMessage, timeout, true);
		}

		IWebElement EditButton
		{
			get => colorPicker.FindElementSafe(By.ClassName("color-picker"));
		}

		public void Edit()
		{
			EditButton.Click();
		}

		public bool IsEditButtonDisplayed
		{
			get => EditButton != null && EditButton.Displayed;
		}

		IWebElement PickButton
		{
			get => colorPicker.FindElementSafe(By.ClassName("dp-colorpick-editor__pick-btn"));
		}

		public void Pick()
		{
			PickButton.Click();
		}

		public bool IsPickButtonDisplayed
		{
			get => PickButton != null && PickButton.Displayed;
		}

		IWebElement ClearButton
		{
			get => colorPicker.FindElementSafe(By.ClassName("dp-colorpick-editor__close-btn"));
		}

		/// <summary>
		/// Overrides the base text clear: this control is cleared by clicking the editor's close
		/// button, not by emptying the text box.
		/// </summary>
		public override void Clear()
		{
			ClearButton.Click();
		}

		public bool IsClearButtonDisplayed
		{
			get => ClearButton != null && ClearButton.Displayed;
		}
	}
}
