/*
 * Runs a busy animation while IsSpinning is true. OnApplyTemplate looks up the storyboard keyed
 * SpinningStoryboard in the resources of the RootElement template part and syncs it with the
 * property, and later IsSpinning changes sync it again. Before a template is applied, or when the
 * part or storyboard is missing, changes have no effect, and the current value is picked up once
 * the storyboard is found.
 */
namespace NorbeTix.UI.Controls
{
    using System;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Controls.Primitives;
    using System.Windows.Media.Animation;

    /// <summary>
    /// A standard busy/progress indicator control.
    /// </summary>
    [TemplatePart(Name = SilverSpinner.ElementRootName, Type = typeof(FrameworkElement))]
    public class SilverSpinner : Control
    {
        #region private members
        private FrameworkElement rootElement;
        private Storyboard spinningStoryboard;
        #endregion private members

        #region protected methods
        /// <summary>
        /// Initializes a new instance of the <see cref="SilverSpinner"/> class.
        /// </summary>
        public SilverSpinner()
        {
            NorbeTix.UI.Themes.ThemeManager.SetStyleKey(this, "SilverSpinner");
        }
        /// <summary>
        /// Called when a System.Windows.FrameworkElement template is applied.
        /// </summary>
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            this.rootElement = GetTemplateChild(SilverSpinner.ElementRootName) as FrameworkElement;
            if (this.rootElement != null)
            {
                this.spinningStoryboard = this.rootElement.Resources["SpinningStoryboard"] as Storyboard;
                SetSpinningState();
            }
        }
        #endregion

        /// <summary>
        /// Starts the storyboard only when it is stopped and stops it only when it is not, so
        /// repeated calls never restart a running animation or stop an idle one.
        /// </summary>
        private void SetSpinningState()
        {
            if (this.spinningStoryboard == null) return;
            if (IsSpinning && spinningStoryboard.GetCurrentState() == ClockState.Stopped)
                this.spinningStoryboard.Begin();
            else if (!IsSpinning && spinningStoryboard.GetCurrentState() != ClockState.Stopped)
                this.spinningStoryboard.Stop();
        }
        /// <summary>
        /// Defaults to true, so the spinner animates as soon as its template is applied.
        /// </summary>
        public static readonly DependencyProperty IsSpinningProperty =
            DependencyProperty.Register("IsSpinning", typeof(bool), typeof(SilverSpinner), new PropertyMetadata(true, OnSpinningChanged));

        public bool IsSpinning
        {
            get { return (bool)GetValue(IsSpinningProperty); }
            set { SetValue(IsSpinningProperty, value); }
        }

        private static void OnSpinningChanged(DependencyObject obj, DependencyPropertyChangedEventArgs e)
        {
            SilverSpinner spinner = obj as SilverSpinner;
            if (spinner != null) spinner.SetSpinningState();
        }


        #region private constants
        private const string ElementRootName = "RootElement";
        #endregion private constants
    }
}
