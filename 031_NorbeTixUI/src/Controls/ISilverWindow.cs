/*
 * Window contract: show, close with an optional dialog result, and a Closed event; window content
 * states its title, default size and which window features it allows, and aware content is also
 * handed the window it sits in.
 */
using System;
using System.Windows;

namespace NorbeTix.UI.Controls
{
    public interface ISilverWindow
    {
        void Show();
        void Close(bool? dialogResult);

        bool? DialogResult { get; }

        event EventHandler Closed;
    }

    public interface ISilverWindowContent
    {
        /// <summary>
        /// Each setting is a nullable bool, so content may return null rather than true or false.
        /// </summary>
        bool? AutoFocusContent { get; }
        bool? CanMaximize { get; }
        bool? CanResize { get; }
        bool? CanMove { get; }
        bool? CanClose { get; }

        string WindowTitle { get; }

        Size? DefaultWindowSize { get; }
    }

    public interface ISilverWindowAwareContent : ISilverWindowContent
    {
        void SetWindow(ISilverWindow window);
    }
}
