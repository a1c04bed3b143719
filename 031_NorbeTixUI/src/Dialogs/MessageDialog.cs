/*
 * Builds and shows message dialogs from static helpers that fill in the title, message, buttons
 * and icon, and hosts each dialog in a SilverWindow. Every helper funnels into one private Show.
 * That Show builds the dialog when already on the UI thread, and otherwise re-invokes itself there
 * through SilverDispatcher.Send. When the window is about to close, the chosen button is reported
 * through ClosedEvent; Dispose removes that hook.
 */
using System;
using NorbeTix.UI.Controls.Layers;
using TorveNor.SL;

namespace NorbeTix.UI.Dialogs
{
    public sealed class MessageDialog : MessageDialogBase, IDisposable
    {
        public MessageDialogClosedEvent ClosedEvent;
        private bool isDisposed;
        /// <summary>
        /// Chooses the window's layer group through OnTop: "TopMost" when true, "Dialog" otherwise.
        /// </summary>
        private bool onTop = false;

        public MessageDialog(string title) : base(title)
        {
            Window = new SilverWindow(this) { Title = title, LayerGroupId="Dialog" };
            Window.BeforeClose += OnWindowBeforeClose;
        }

        /// <summary>
        /// Reads MessageDialogResult at close time, so the clicked button must already be stored
        /// when the window starts closing.
        /// </summary>
        private void OnWindowBeforeClose(object sender, SilverLayerEventArgs args)
        {
            if (ClosedEvent != null) ClosedEvent(this,new MessageDialogEventArgs(this.MessageDialogResult));
        }

        public static MessageDialog Show(string title, string message, MessageDialogButton buttons, MessageDialogIcon icon, MessageDialogClosedEvent closedEvent, params object[] args)
        {
            return Show(title, message, buttons, icon, closedEvent, false, args);
        }

        /// <summary>
        /// Off the UI thread the caller gets null, because the dialog is created later on the UI
        /// thread; exceptions raised there are shown as an error dialog instead of being passed on.
        /// </summary>
        private static MessageDialog Show(string title, string message, MessageDialogButton buttons, MessageDialogIcon icon, MessageDialogClosedEvent closedEvent, bool onTop, params object[] args)
        {
            if ( SilverDispatcher.IsOnUIThread )
            {
                // The message is treated as a composite format string only when arguments are
                // given, so braces in a plain message are left as they are.
                var msg = message??String.Empty;
                if (args != null && args.Length > 0)
                {
                    msg = String.Format(message ?? String.Empty, args);
                }

                // Setting Buttons rebuilds the button row. OnTop is applied after the constructor
                // has created the window, so its setter can move the window into the right layer
                // group.
                var dialog = new MessageDialog(title) { Buttons = buttons, Message = msg, DialogIcon = icon, ClosedEvent = closedEvent, OnTop = onTop };
                dialog.Window.Show();

                return dialog;
            }

            SilverDispatcher.Send( () =>
            {
                try
                {
                    Show(title, message, buttons, icon, closedEvent, onTop, args);
                }
                catch (Exception ex)
                {
                    Error(ex);
                }
            } );

            return null;
        }

        public static MessageDialog Question(string message, MessageDialogButton buttons, MessageDialogClosedEvent closedEvent)
        {
            return Show(ApplicationName, message, buttons, MessageDialogIcon.Question, closedEvent);
        }

        public static MessageDialog Question(string title, string message, MessageDialogButton buttons, MessageDialogClosedEvent closedEvent, bool onTop = false)
        {
            return Show(title, message, buttons, MessageDialogIcon.Question, closedEvent, onTop);
        }

        public static MessageDialog Show(string title, string message)
        {
            return Show(title, message, MessageDialogButton.OK, MessageDialogIcon.Information, null);
        }

        public static MessageDialog Show(string message)
        {
            return Show(ApplicationName, message, MessageDialogButton.OK, MessageDialogIcon.Information, null);
        }

        public static MessageDialog Show(string message, MessageDialogIcon icon)
        {
            return Show(ApplicationName, message, MessageDialogButton.OK, icon, null);
        }

        public static MessageDialog Warn(string message)
        {
            return Show(ApplicationName, message, MessageDialogButton.OK, MessageDialogIcon.Warning, null);
        }

        public static MessageDialog Error(string message, params object[] args)
        {
            return Show(ApplicationName, message, MessageDialogButton.OK, MessageDialogIcon.Error, null, args);
        }

        public static MessageDialog Error(string title, string message, params object[] args)
        {
            return Show(title, message, MessageDialogButton.OK, MessageDialogIcon.Error, null, args);
        }

        /// <summary>
        /// Error overload that takes in an <c>Exception</c> and automatically builds it up into a Message Dialog.
        /// </summary>
        public static MessageDialog Error(Exception ex)
        {
            // Formats the exception as message, stack trace and inner exception on separate lines;
            // a null inner exception prints as an empty line.
            return Error("{0}\n{1}\n{2}", new object[] { ex.Message, ex.StackTrace, ex.InnerException });
        }

        #region IDisposable Members

        ~MessageDialog()
        {
            Dispose(false);
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Only an explicit Dispose does any work: it clears ClosedEvent and unhooks BeforeClose
        /// once, so closing the window afterwards raises no closed event. The finalizer path
        /// returns without touching the window.
        /// </summary>
        private void Dispose(bool disposing)
        {
            if (isDisposed) return;

            if (!disposing) return;

            ClosedEvent = null;
            Window.BeforeClose -= OnWindowBeforeClose;
            isDisposed = true;
        }

        #endregion

        public bool OnTop
        {
            get { return onTop; }
            set
            {
                onTop = value;
                if (Window != null)
                    Window.LayerGroupId = onTop ? "TopMost" : "Dialog";
            }
        }
    }
}
