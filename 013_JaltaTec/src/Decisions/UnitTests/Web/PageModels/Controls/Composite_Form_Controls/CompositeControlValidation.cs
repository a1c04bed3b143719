/*
 * Checks whether a composite form control shows a fatal or warning validation, by finding the
 * error marker and comparing its color with a fixed color for each level. List controls and
 * checkboxes carry a span marker whose border color is read directly. Other controls carry a div
 * marker whose ::after pseudo-element color is read through JavaScript. Unless the control is a
 * checkbox, the label color must also match.
 */
using System;
using JaltaTec.UnitTests.Web.Extenders;
using TorveNor;
using JaltaTec.UnitTests.Web.PageModels.Validation;
using OpenQA.Selenium;
using OpenQA.Selenium.Interactions;

namespace Decisions.UnitTests.Web.PageModels.Controls.Composite_Form_Controls
{
	public class CompositeControlValidation : ValidationProvider
	{
		private readonly ValidationParameters validationParameters;

		public CompositeControlValidation(ValidationParameters parameters) : base(parameters)
		{
			validationParameters = parameters;

			// Sets the class names that the base provider uses to find validation reasons and tell
			// fatal from warning on the tooltip.
			InitializeValidation();
		}

		public override string GetValidationToolTipId()
		{
			var reasonEle = validationParameters.ValidationContainer.FindElementSafe(By.ClassName("dp-form-validation__reasons"));
			if (reasonEle != null)
				new Actions(validationParameters.Driver).MoveToElement(reasonEle).Build().Perform();
			return reasonEle?.GetAttribute("aria-describedby");
		}

		private void InitializeValidation()
		{
			HasValidationClassName = "dp-form-validation__reasons";
			ValidationOnTooltipClassNameFatal = "dp-form-validation__reason-fatal";
			ValidationOnTooltipClassNameWarning = "dp-form-validation__reason-warning";
		}

		public override bool HasFatalValidations()
		{
			return HasValidation(BreakLevel.Fatal);
		}

		public override bool HasWarningValidations(TimeSpan? timeout = null)
		{
			return HasValidation(BreakLevel.Warning);
		}

		private bool HasValidation(BreakLevel breakLevel)
		{
			var hasValidation = false;
			IWebElement element = null;
			string color = null;
			string validationSelector = "div.Mui-error";
			var hasListValidation = validationParameters.Page is BaseListCompositeControl;
			if(breakLevel == BreakLevel.Warning)
			{
				color = "rgba(202, 190, 32, 1)";
				if (hasListValidation || IsCheckBox)
					validationSelector = "span.dp-form-warning-validation";
			}
			else if(breakLevel == BreakLevel.Fatal)
			{
				color = "rgba(230, 0, 0, 1)";
				if (hasListValidation || IsCheckBox)
					validationSelector = "span.dp-form-fatal-validation";
			}

			// Polls for up to 2 seconds for the marker. The loop stores both the found element and
			// whether it was found.
			validationParameters.Page.WaitUntil(() => (hasValidation = ( element = validationParameters.ValidationContainer.FindElementSafe(By.CssSelector(validationSelector)) ) != null), TimeSpan.FromSeconds(2));

			if (hasValidation)
			{
				if (hasListValidation || IsCheckBox)
					hasValidation = element.GetCssValue("border-bottom-color") == color;
				else
				{
					// The color from getComputedStyle is compared in rgb form, while GetCssValue
					// above is compared in rgba form, so each source has its own expected string.
					var colorHex = breakLevel == BreakLevel.Warning ? "rgb(202, 190, 32)" : "rgb(230, 0, 0)";
					hasValidation = validationParameters.Driver.ExecuteScript("return getComputedStyle(arguments[0],':after').getPropertyValue('border-bottom-color')", element).ToString().Equals(colorHex);
				}
			}

			if(hasValidation && !IsCheckBox)
				hasValidation = validationParameters.Label.GetCssValue("color") == color;

			return hasValidation;
		}

		/// <summary>
		/// Matches only the exact CheckBoxCompositeControl type, not subclasses of it.
		/// </summary>
		private bool IsCheckBox => validationParameters.Page.GetType() == typeof(CheckBoxCompositeControl);
	}
}
