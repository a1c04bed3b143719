/*
 * An error window that can be closed and moved but not resized. It shows a
 * SilverErrorDialogContent built from the exception, title and description, and closes when its OK
 * button is clicked. ErrorMessage reads and writes that content's message label.
 */
using System;
using System.Windows.Controls;
using System.Windows;

namespace NorbeTix.UI.Controls
{
    public class SilverErrorDialog : SilverChildWindow
    {
        public SilverErrorDialog(Exception ex, string title, String description)
            : base()
        {
            CanClose = true;
            CanMove = true;
            CanResize = false;

            this.Content = this.silverErrorDialogContent = new SilverErrorDialogContent(ex, title, description);
            this.silverErrorDialogContent.btnOK.Click += new RoutedEventHandler(btnOK_Click);
            DefaultWindowSize = new Size(575, 120);
        }

        private SilverErrorDialogContent silverErrorDialogContent;
        void btnOK_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        public string ErrorMessage
        {
            // Returns an empty string when no content exists.
            get { return silverErrorDialogContent == null ? string.Empty : silverErrorDialogContent.lblMessage.Text; }
            set { if (silverErrorDialogContent != null) silverErrorDialogContent.lblMessage.Text = value; }
        }

    }
}
