/*
 * A single entry in a wizard's step bar, whose visual state shows whether it is done, current or
 * still ahead. WizardSteps calls UpdateStepState to set the flags and pick the state.
 * OnApplyTemplate applies the stored flags again, so flags set before the template existed still
 * take effect.
 */
using System.Windows;
using System.Windows.Controls;

namespace NorbeTix.UI.Controls.Wizard
{
	[TemplateVisualState(Name = "IncompletedStep", GroupName = "StepStates")]
	[TemplateVisualState(Name = "CompletedStep", GroupName = "StepStates")]
	[TemplateVisualState(Name = "CurrentStep", GroupName = "StepStates")]

	public class WizardStep : ContentControl
	{
		#region Constants

		internal const string GroupStepStates = "StepStates";
		internal const string CompletedStepState = "CompletedStep";
		internal const string CurrentStepState = "CurrentStep";
		internal const string IncompletedStepState = "IncompletedStep";

		#endregion //Constants

		#region Fields

		/// <summary>
		/// Set only through UpdateStepState; both start false, which maps to the IncompletedStep
		/// state.
		/// </summary>
		bool isCompleted, isCurrent;
		
		#endregion //Fields

		#region Constructor

		/// <summary>
		/// Initializes a new instance of WizardStep.
		/// </summary>
		public WizardStep()
			: base()
		{
			Themes.ThemeManager.SetStyleKey(this, "WizardStep");
		}

		#endregion //Constructor

		#region Properties

		#region IsCompleted

		/// <summary>
		/// Gets the actual "Completed" state of the item.
		/// </summary>
		public bool IsCompleted { get { return this.isCompleted; } }

		#endregion //IsCompleted

		#region IsCurrentStep

		/// <summary>
		/// Gets the actual "Current" state of the item.
		/// </summary>
		public bool IsCurrent { get { return this.isCurrent; } }

		#endregion //IsCurrentStep

		#region Label

		public string Label { get; set; }

		#endregion //Label

		#endregion //Properties
		#region Base overrides

		/// <summary>
		/// Handles when the template is applied to the WizardStep.
		/// </summary>
		public override void OnApplyTemplate()
		{
			base.OnApplyTemplate();
			// Visual states need the template's parts, so flags stored earlier are applied again
			// once the template exists.
			this.UpdateStepState(this.isCompleted, this.isCurrent);
		}

		#endregion //Base overrides

		#region Public methods

		internal void UpdateStepState(bool isCompleted, bool isCurrent)
		{
			this.isCompleted = isCompleted;
			this.isCurrent = isCurrent;

			// Current takes priority: a step flagged both completed and current shows CurrentStep.
			// A step with neither flag shows IncompletedStep.
			if (this.IsCurrent)
			{
				VisualStateManager.GoToState(this, CurrentStepState, true);
			}
			else if (this.IsCompleted)
			{
				VisualStateManager.GoToState(this, CompletedStepState, true);
			}
			else
			{
				VisualStateManager.GoToState(this, IncompletedStepState, true);
			}
		}
		#endregion //Public methods
	}
}
