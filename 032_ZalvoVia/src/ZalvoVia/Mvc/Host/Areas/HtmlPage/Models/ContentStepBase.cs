/*
 * Base class for steps in a multi-step flow. It holds a validity flag and the list of buttons that
 * move to the next step. Setting HasNextStep or HasAdvancedButton rebuilds NextStepButtons: an
 * optional Advanced button comes first, then Next when another step follows, otherwise Finish.
 * Subclasses implement Submit, receiving the name of the pressed button.
 */
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

namespace ZalvoVia.Mvc.Host.Areas.HtmlPage.Models {
	public abstract class ContentStepBase
	{
		public const string NextButtonName = "Next";
		public const string AdvancedButtonName = "Advanced";

		public const string FinishButtonName = "Finish";

		/// <summary>
		/// Null until HasNextStep or HasAdvancedButton is first set.
		/// </summary>
		private string[] nextStepButtons = null;

		public abstract void Submit(string button);

		private bool isValid = false;

		private bool hasAdvancedButton = false;

		private bool hasNextStep = false;

		public bool HasNextStep
		{
			get
			{
				return hasNextStep;
			}
			set
			{
				hasNextStep = value;
				UpdateNextButtons();
			}
		}

		public bool HasAdvancedButton
		{
			get { return hasAdvancedButton; }
			set
			{
				hasAdvancedButton = value;
				UpdateNextButtons();
			}
		}

		/// <summary>
		/// For example, advanced on and no next step gives ["Advanced","Finish"], and both off
		/// gives ["Finish"].
		/// </summary>
		private void UpdateNextButtons()
		{
			List<string> buttons = new List<string>();

			if (hasAdvancedButton)
				buttons.Add(AdvancedButtonName);

			if (!hasNextStep)
				buttons.Add(FinishButtonName);
			else
				buttons.Add(NextButtonName);
			NextStepButtons = buttons.ToArray();
		}

		public string[] NextStepButtons
		{
			get
			{
				return nextStepButtons;
			}
			// A value set here is replaced the next time either flag changes.
			set
			{
				nextStepButtons = value;
			}
		}

		public bool IsValid
		{
			get
			{
				return isValid;
			}
			set
			{
				isValid = value;
			}
		}

		public virtual void Cancel()
		{

		}

		protected virtual void Reset()
		{

		}
	}
}
