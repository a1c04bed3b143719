/*
 * Wraps the dialog titled "Pick Data For Input: " plus the input name, exposing a SequentialPicker
 * built on its container and a method that clicks its btnDone button.
 */
using JaltaTec.UnitTests.Web.Extenders;
using JaltaTec.UnitTests.Web.PageModels.Controls;

using NUnit.Framework;

using OpenQA.Selenium;
using OpenQA.Selenium.Remote;

namespace JaltaTec.UnitTests.Web.PageModels.Dialogs
{
	public class SequentialPickerDialog : Dialog
	{
		public readonly SequentialPicker Picker;

		public SequentialPickerDialog(BasePage page, string inputName) : base(page, "Pick Data For Input: " + inputName, ".ui-dialog-content", true, true)
		{
			Picker = new SequentialPicker(page, ContainerElement);
		}

		public void ClickOnPickButton()
		{
			ContainerElement.FindElementSafe(By.Id("btnDone")).Click();
		}
	}
}
