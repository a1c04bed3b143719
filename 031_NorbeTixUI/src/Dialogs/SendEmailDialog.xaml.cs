/*
 * A child window that collects a recipient, a subject and a rich-text message, validates them, and
 * sends the mail on a background thread through the overridable SendEmail. It closes when sending
 * succeeds and becomes usable again when sending fails. The base SendEmail has no body, so a
 * subclass does the actual delivery.
 */
using System.Windows;
using System.Windows.Controls;
using NorbeTix.UI.Controls;
using NorbeTix.UI.LocalServices;
using TorveNor.SL;
using TorveNor.ServiceLayer.Actions.Common;
using System.Collections.Generic;
using NorbeTix.UI.Controls.RichText;
using System;
using System.Text.RegularExpressions;

namespace NorbeTix.UI.Dialogs
{
    public partial class SendEmailDialog : SilverChildWindow
    {

        public SendEmailDialog()
        {
			InitializeComponent();
            
			DefaultWindowSize = new Size(480, 320); 
			HookEvents();
        }

        protected virtual void HookEvents()
        {
            btnSend.Click += this.OnSendButtonClick;
            btnCancel.Click += this.OnCancelButtonClick;
        }

        void OnCancelButtonClick(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

		protected virtual void OnSendButtonClick(object sender, RoutedEventArgs e)
        {
			SimpleEmail mail = new SimpleEmail();
			mail.To = txtTo.Text;
			mail.Subject = txtSubject.Text;
			mail.HtmlBody = txtMessage.GetPortableText();
			mail.TextBody = txtMessage.PlainText;
			List<string> errors = new List<string>();
			if (string.IsNullOrWhiteSpace(mail.To))
				errors.Add("'To' not specified.");
			else
			{
				var r = new Regex(@"^[\w-\.]+@([\w-]+\.)+[\w-]{2,4}$");
				if (r.IsMatch(mail.To) == false)
					errors.Add("'To' is not in the correct email format");
			}

			if (string.IsNullOrWhiteSpace(mail.Subject))
				errors.Add("'Subject' not specified.");
			// All errors are shown together, one per line, and nothing is sent.
			if (errors.Count > 0)
			{
				MessageDialog.Error("Validation Errors", string.Join(System.Environment.NewLine, errors.ToArray()));
				return;
			}

            // Disabling the whole window stops a second send while the first is still running.
            this.IsEnabled = false;
            btnSend.SetTranslationKey("Sending...");
            SilverDispatcher.StartThread<SimpleEmail>(this.SendMailAsync, mail);
		}

		/// <summary>
		/// Runs off the UI thread, so every change to controls goes through SilverDispatcher.Send.
		/// </summary>
		private void SendMailAsync(SimpleEmail mail)
		{
            Action action = null;
			try
			{
				this.SendEmail(mail);
                SilverDispatcher.Send(this.Close);
			}
			catch (Exception ex)
			{
				// After a failure, the window is enabled again and the button text goes back to
				// "Send", so the user can try again.
				SilverErrorPopup.ShowException("Error sending email", ex.Message, ex);
                action = () => 
				    {
                        this.IsEnabled = true;
                        btnSend.Content = "Send";
				    };
                SilverDispatcher.Send(action);
			}
		}

		protected virtual void SendEmail(SimpleEmail mail)
		{
			
		}
    }
}
