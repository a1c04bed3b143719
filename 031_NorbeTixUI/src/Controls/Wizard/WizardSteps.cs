/*
 * Holds an ordered list of WizardStep controls built from string labels, and marks their progress
 * from the selected Step label. UpdateCurrentStep runs when Steps, Step or the template changes.
 * UpdateFont copies StepFontSettings onto the steps that exist at the time it runs.
 */
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using TorveNor.Utilities;
using NorbeTix.UI.Utilities;

namespace NorbeTix.UI.Controls.Wizard
{
	public class WizardSteps : ContentControl
	{
		#region Fields
		private ObservableCollection<WizardStep> steps;
		private string step;
		#endregion //Fields

		#region Constructor

		/// <summary>
		/// Initializes a new instance of WizardSteps.
		/// </summary>
		public WizardSteps()
			: base()
		{
			this.steps = new ObservableCollection<WizardStep>();
			Themes.ThemeManager.SetStyleKey(this, "WizardSteps");
		}

		#endregion //Constructor

		#region Properties

		public ObservableCollection<WizardStep> StepCollection { get { return this.steps; } set { } }
		public string[] Steps
		{
			// Labels are read back from the step controls, so the result follows StepCollection in
			// order.
			get { return this.steps.Select(item => item.Label).ToArray(); }
			set
			{
				// Equal label arrays leave the existing WizardStep objects and their states
				// untouched. A null value clears the list.
				if (ArrayUtilities.AreEqual(this.Steps, value))
					return;
				this.steps.Clear();
				foreach (string s in value ?? new string[] { })
					this.steps.Add(new WizardStep()
					{
						Label = s,
					});
				this.UpdateCurrentStep();
			}
		}

		public string Step
		{
			get { return step; }
			set
			{
				// Any value is stored, even one that matches no label; UpdateCurrentStep then
				// leaves all states as they were.
				step = value;
				UpdateCurrentStep();
			}
		}

		#region StepFontSettings
		
		public LabelAttributes StepFontSettings { get; set; }

		#endregion //StepFontSettings
		#endregion //Properties
		#region Methods

		public override void OnApplyTemplate()
		{
			base.OnApplyTemplate();
			UpdateCurrentStep();
			UpdateFont();
		}

		private void UpdateCurrentStep()
		{
			// With no steps there is nothing to mark, and a blank Step stays blank.
			if (this.steps.Count == 0)
				return;

			if (string.IsNullOrWhiteSpace(this.step))
			{
				// A blank Step selects the first step, which is then marked below.
				this.step = this.steps[0].Label;
			}
			{
				int i = -1;

				for (int j = 0; j < this.steps.Count; j++)
				{
					// The first step whose label matches is used, so with duplicate labels the
					// later ones are never current.
					if (this.steps[j].Label == step)
					{
						i = j;
						break;
					}
				}

				if (i == -1)
					return;
				// Labels A, B, C with Step "B" give A completed, B current and C incomplete.
				foreach (WizardStep item in steps.Take(i))
					item.UpdateStepState(true, false);
				foreach (WizardStep item in steps.Skip(i + 1))
					item.UpdateStepState(false, false);

				this.steps[i].UpdateStepState(false, true);
			}
		}

		public void UpdateFont()
		{
			// Steps added later through Steps are not restyled until UpdateFont runs again.
			if (this.StepFontSettings != null)
			{
				foreach (WizardStep item in this.StepCollection)
				{
					item.FontFamily = new FontFamily(this.StepFontSettings.FontFamily);
					item.FontSize = this.StepFontSettings.FontSize;
					item.FontWeight = this.StepFontSettings.IsBold ? System.Windows.FontWeights.Bold : System.Windows.FontWeights.Normal;
					item.FontStyle = this.StepFontSettings.IsItalic ? FontStyles.Italic : FontStyles.Normal;
					// Completed and current steps keep the foreground their visual state gives
					// them; only incomplete steps take LabelColor.
					if(!item.IsCompleted && !item.IsCurrent)
						item.Foreground = ColorUtilities.GetBrush(StepFontSettings.LabelColor);
					// Swaps each step's style key, so the underline choice picks between two
					// styles rather than setting a property.
					Themes.ThemeManager.SetStyleKey(item, this.StepFontSettings.IsUnderlined ? "WizardStepWithUnderline" : "WizardStepWithFontSettings");
				}
			}
		}
		#endregion //Methods
	}
}
