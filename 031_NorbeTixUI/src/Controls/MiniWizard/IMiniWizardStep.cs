/*
 * Wizard step: builds its UI, validates, submits with a button label or cancels, and raises
 * MoveNext or Completed.
 */
using System;
using System.Windows;

namespace NorbeTix.UI.Controls.MiniWizard
{
	public interface IMiniWizardStep
	{
		String[] NextStepButtons { get; }

		UIElement CreateUI();

		bool IsValid { get; }

		void Submit( String button );
		void Cancel();

		event Action<IMiniWizardStep> MoveNext;
		event Action Completed;
	}
}
