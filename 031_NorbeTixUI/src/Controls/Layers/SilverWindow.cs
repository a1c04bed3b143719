/*
 * A window that wraps a content element and themes it by a style key. Static helpers act on the
 * window from any element inside it. GetProvidedStuff finds the enclosing SilverWindow or
 * SilverWindowContent, and DialogResult, maximize, restore and resize calls are forwarded to it.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using NorbeTix.UI.Themes;
using NorbeTix.UI.Providers;

namespace NorbeTix.UI.Controls.Layers
{
    public class SilverWindow : SilverWindowBase
    {
        public SilverWindow(FrameworkElement content)
            : base(content)
        {
            // The change callback does not run for the default value, so the default key,
            // "SilverChildWindow", is applied here by hand.
            ThemeManager.SetStyleKey(Content, ContentStyleKey);
        }

        /// <summary>
        /// The setter and getter never store a value on the target. The value lives on the
        /// enclosing window, so a target outside any window ignores a set and reads null.
        /// </summary>
        public static DependencyProperty DialogResultProperty = DependencyProperty.RegisterAttached("DialogResult", typeof(bool?), typeof(DependencyObject), null);

        public static void SetDialogResult(DependencyObject target, bool? value)
        {
            SilverWindow window = target.GetProvidedStuff<SilverWindow>();
            if (window == null) return;
            window.DialogResult = value;
        }

        public static bool? GetDialogResult(DependencyObject target)
        {
            SilverWindow window = target.GetProvidedStuff<SilverWindow>();
            if (window == null) return null;
            return window.DialogResult;
        }

        public static readonly DependencyProperty ContentStyleKeyProperty =
        DependencyProperty.Register("ContentStyleKey", typeof(string), typeof(SilverWindow),
        new PropertyMetadata("SilverChildWindow", new PropertyChangedCallback(OnContentStyleKeyPropertyChanged)));

        /// <summary> 
        /// Gets or sets the ContentStyleKey. 
        /// </summary> 
        public string ContentStyleKey
        {
            get { return (string)GetValue(ContentStyleKeyProperty); }
            set { SetValue(ContentStyleKeyProperty, value); }
        }

        /// <summary> 
        /// ContentStyleKeyProperty property changed handler. 
        /// </summary> 
        private static void OnContentStyleKeyPropertyChanged(DependencyObject target, DependencyPropertyChangedEventArgs e)
        {
            SilverWindow sevWindow = (SilverWindow)target;
            if (sevWindow != null)
            {
                // The theme's style key on the content changes at runtime whenever ContentStyleKey
                // is set.
                ThemeManager.SetStyleKey(sevWindow.Content, (string)e.NewValue);
            }
        }

        public static void MaximizeWindow(UIElement containedChild)
        {
            if (containedChild == null) throw new ArgumentNullException("containedChild");

            // Each static helper throws ArgumentNullException for a null child and
            // InvalidOperationException when no enclosing window content is found.
            SilverWindowContent content = containedChild.GetProvidedStuff<SilverWindowContent>();
            if (content == null) throw new InvalidOperationException("Parent window not found.");
            // This acts only when the window is not already maximized.
            if (content.WindowState != SilverWindowState.Maximized)
                content.MaximizeWindow(true);
        }

        public static void RestoreWindow(UIElement containedChild)
        {
            if (containedChild == null) throw new ArgumentNullException("containedChild");

            SilverWindowContent content = containedChild.GetProvidedStuff<SilverWindowContent>();
            if (content == null) throw new InvalidOperationException("Parent window not found.");

            // This acts only when the window is not already in the Normal state.
            if (content.WindowState != SilverWindowState.Normal)
                content.RestoreWindow();
        }

        public static void ResizeWindow(UIElement containedChild, Size size)
        {
            if (containedChild == null) throw new ArgumentNullException("containedChild");

            SilverWindowContent content = containedChild.GetProvidedStuff<SilverWindowContent>();
            if (content == null) throw new InvalidOperationException("Parent window not found.");

            // Sets the size on the content part directly, whatever the window's current state.
            content.Width = size.Width;
            content.Height = size.Height;
        }
    }
}
