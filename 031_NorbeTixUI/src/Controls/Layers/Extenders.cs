/*
 * Extension methods that wrap an element in a new SilverWindow, show it, and return it as
 * ISilverWindow. The titled overload also sets CanResize to true.
 */
using System.Windows;

namespace NorbeTix.UI.Controls.Layers
{
    public static class Extenders
    {
        public static ISilverWindow ShowInWindow(this FrameworkElement content)
        {
            SilverWindow window = new SilverWindow(content);
            window.Show();
            return window;
        }

        public static ISilverWindow ShowInWindow(this FrameworkElement content, string windowTitle)
        {
            SilverWindow window = new SilverWindow(content) { Title = windowTitle, CanResize = true };
            window.Show();
            return window;
        }
    }
}
