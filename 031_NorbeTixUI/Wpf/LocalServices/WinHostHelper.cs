using System;
using System.Linq;
using System.Windows;

namespace NorbeTix.UI.LocalServices
{
    /// <summary>
    /// The client run by WinHost, the Windows program that shows one of its dialogs in a window of
    /// its own and starts it with the argument "/winhost": the dialog's window is the application's
    /// main window, which closes when the dialog's handler completes and takes the size it asks for.
    /// </summary>
    public static class WinHostHelper
    {
        public static bool IsAppHostedFromWinHost
        {
            get { return Environment.GetCommandLineArgs().Skip(1).Any(a => string.Equals(a, "/winhost", StringComparison.OrdinalIgnoreCase)); }
        }

        public static void NotifyBrowserDialogClose()
        {
            Window window = MainWindow;
            if (window != null) window.Dispatcher.BeginInvoke(new Action(window.Close));
        }

        public static void NotifyBrowserDialogResize(int width, int height)
        {
            Window window = MainWindow;
            if (window == null) return;
            window.Dispatcher.BeginInvoke(new Action(() =>
            {
                window.Width = width;
                window.Height = height;
            }));
        }

        private static Window MainWindow
        {
            get { return Application.Current == null ? null : Application.Current.MainWindow; }
        }
    }
}
