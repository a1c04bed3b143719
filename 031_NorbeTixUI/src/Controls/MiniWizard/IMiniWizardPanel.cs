/*
 * Wizard panel that reports when it has been closed.
 */
using System;
using System.Windows.Controls;

namespace NorbeTix.UI.Controls.MiniWizard
{
	public interface IMiniWizardPanel
	{
		event EventHandler Closed;
	}
}
