/*
 * Calendar that takes its style from the theme key "SilverCalendar" and adds two optional template
 * buttons. One named TodayButton selects and shows today's date, and one named ClearButton removes
 * the selection.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using NorbeTix.UI.Themes;

namespace NorbeTix.UI.Controls
{
    public class SilverCalendar : Calendar
    {
        ButtonBase todayButton;
        ButtonBase clearButton;

        public SilverCalendar()
        {
            ThemeManager.SetStyleKey(this, "SilverCalendar");
        }

        /// <summary>
        /// Detaches handlers from the previous template's buttons before looking them up again, so
        /// re-templating leaves no stale or doubled handlers. A missing or non-button part becomes
        /// null and is skipped.
        /// </summary>
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            if (this.todayButton != null)
            {
                this.todayButton.Click -= new RoutedEventHandler(this.OnTodayButtonClick);
            }
            this.todayButton = base.GetTemplateChild("TodayButton") as ButtonBase;
            if (this.todayButton != null)
            {
                this.todayButton.Click += new RoutedEventHandler(this.OnTodayButtonClick);
            }
            if (this.clearButton != null)
            {
                this.clearButton.Click -= new RoutedEventHandler(this.OnClearButtonClick);
            }
            this.clearButton = base.GetTemplateChild("ClearButton") as ButtonBase;
            if (this.clearButton != null)
            {
                this.clearButton.Click += new RoutedEventHandler(this.OnClearButtonClick);
            }
        }

        /// <summary>
        /// Also sets DisplayDate so the calendar moves to today's month.
        /// </summary>
        private void OnTodayButtonClick(object sender, RoutedEventArgs e)
        {
            base.SelectedDate = new DateTime?(DateTime.Today);
            base.DisplayDate = DateTime.Today;
        }

        private void OnClearButtonClick(object sender, RoutedEventArgs e)
        {
            // Clears only the selection; the displayed month stays where it is.
            base.SelectedDate = null;
        }

    }
}
