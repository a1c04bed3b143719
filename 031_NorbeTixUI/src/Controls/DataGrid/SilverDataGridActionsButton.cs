/*
 * A button whose template part ActionsIndicator is visible while the button is enabled and
 * collapsed otherwise.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace NorbeTix.UI.Controls.DataGrid
{
    [TemplatePart(Name = "ActionsIndicator", Type = typeof(SilverDataGridColumnActionIndicator))]
    public class SilverDataGridActionsButton : Button
    {
        private SilverDataGridColumnActionIndicator actionsIndicator;

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            actionsIndicator = GetTemplateChild("ActionsIndicator") as SilverDataGridColumnActionIndicator;

            ShowCurrentState();
        }

        /// <summary>
        /// Reads IsEnabled only when called, here from OnApplyTemplate. No handler in this class
        /// runs it again when IsEnabled changes.
        /// </summary>
        public void ShowCurrentState()
        {
            if(actionsIndicator != null)
                actionsIndicator.Visibility = IsEnabled ? System.Windows.Visibility.Visible : System.Windows.Visibility.Collapsed;
        }
    }
}
