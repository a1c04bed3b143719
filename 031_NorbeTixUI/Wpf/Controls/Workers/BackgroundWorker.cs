using System.Windows;
using System.Windows.Controls;
using NorbeTix.UI.Controls.Layers;
using TorveNor.SL;
using NorbeTix.UI.Workers;

namespace NorbeTix.UI.Controls.Workers
{
    /// <summary>
    /// A progress window for work run off the UI thread: it shows the worker's last message (in
    /// red for an error), a running indicator while IsRunning, and the control that the work hands
    /// it (e.g. a Close button or a save link). Calls from another thread go through the
    /// dispatcher.
    /// </summary>
    public class BackgroundWorker : SilverWindow, IInteractiveBackgroundWorker
    {
        private readonly StackPanel panel = new StackPanel { MinWidth = 300, Margin = new Thickness(10) };
        private readonly TextBlock details = new TextBlock { TextWrapping = System.Windows.TextWrapping.Wrap };
        private readonly ProgressBar progress = new ProgressBar { Height = 12, IsIndeterminate = true, Margin = new Thickness(0, 6, 0, 6) };
        private readonly ContentControl interactive = new ContentControl();

        public BackgroundWorker(bool canClose)
            : base(new ContentControl())
        {
            panel.Children.Add(details);
            panel.Children.Add(progress);
            panel.Children.Add(interactive);
            GetInnerContent<ContentControl>().Content = panel;
            CanClose = canClose;
        }

        public bool IsRunning
        {
            get { return progress.Visibility == Visibility.Visible; }
            set { progress.Visibility = value ? Visibility.Visible : Visibility.Collapsed; }
        }

        public void SetWindowTitle(string title)
        {
            Title = title;
        }

        public void ShowMessage(string message, params object[] args)
        {
            SilverDispatcher.Send(() => SetDetails(message, args, false));
        }

        public void ShowError(string message, params object[] args)
        {
            SilverDispatcher.Send(() => SetDetails(message, args, true));
        }

        public void ShowControl(UIElement element, bool interactive)
        {
            ShowControl(element, interactive, false);
        }

        /// <summary>
        /// Shows the element under the message; an interactive one (that the user answers) stops
        /// the running indicator, and hideTitleAndDetails leaves only the element.
        /// </summary>
        public void ShowControl(UIElement element, bool interactive, bool hideTitleAndDetails)
        {
            SilverDispatcher.Send(() =>
            {
                this.interactive.Content = element;
                if (interactive)
                    IsRunning = false;
                details.Visibility = hideTitleAndDetails ? Visibility.Collapsed : Visibility.Visible;
            });
        }

        public void HideInteractiveControl()
        {
            SilverDispatcher.Send(() =>
            {
                interactive.Content = null;
                details.Visibility = Visibility.Visible;
            });
        }

        private void SetDetails(string message, object[] args, bool error)
        {
            details.Text = args != null && args.Length > 0 ? string.Format(message, args) : message;
            details.Foreground = error ? System.Windows.Media.Brushes.Red : System.Windows.Media.Brushes.Black;
        }
    }
}
