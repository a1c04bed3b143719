/*
 * Hosts any content as the body of an OKCancelDialog and closes that dialog with a result from the
 * OK and Cancel buttons. If the content implements IValidableEditor, it is validated first, and
 * any errors open a warning instead of closing. While that warning is tracked in CurrentDialog, OK
 * is ignored and Cancel closes the warning.
 */
using System.Windows;
using System.Windows.Controls;
using NorbeTix.UI.Controls;
using TorveNor.Utilities;

namespace NorbeTix.UI.Dialogs
{
	public partial class OKCancelPanel : UserControl
	{
		OKCancelDialog window;
		MessageDialog currentDialog;
		public OKCancelPanel()
		{
			InitializeComponent();
			
			CancelButton.Click += this.CancelButton_Click;
			OKButton.Click += this.OKButton_Click;
		}

		protected internal OKCancelDialog Window
		{
			get{ return this.window; }
			// Setting a new dialog detaches the panel from the old one and makes it the content of
			// the new one. Setting the same dialog again does nothing.
			set
            {
                if (this.window == value)
                    return;
                if(window!=null)
                {
                    window.Content = null;
                }
                this.window = value;
                if(window!=null)
                {
                    window.Content = this;
                }
            }
		}


		public virtual object DialogContent
		{
		    get { return this.dialogContent.Content; }
			set { this.dialogContent.Content = value; }
		}

		internal MessageDialog CurrentDialog
		{
			get { return this.currentDialog; }
			// Unhooks the old warning's ClosedEvent so that only the current warning reports back
			// here.
			set
			{
				if (this.currentDialog != null)
				{
					currentDialog.ClosedEvent = null;
				}
				this.currentDialog = value;
				if (currentDialog != null)
				{
					currentDialog.ClosedEvent = this.OnMessageDialogClosed;
					currentDialog.Loaded+=(s,e)=>currentDialog.Focus();
				}
			}
		}

		/// <summary>
		/// Clears the tracked warning and returns focus to the panel, so OK and Cancel act on the
		/// dialog again.
		/// </summary>
		void OnMessageDialogClosed(object sender, MessageDialogEventArgs e)
		{
			currentDialog.ClosedEvent = null;
			currentDialog = null;
			this.Focus();
		}

		void OKButton_Click(object sender, RoutedEventArgs e)
		{
			this.AcceptDialog();
		}

		void CancelButton_Click(object sender, RoutedEventArgs e)
		{
			this.CancelDialog();
		}

		internal void AcceptDialog()
		{
			if (CurrentDialog != null)
				return;
			IValidableEditor editor = this.DialogContent as IValidableEditor;
			string[] errors = new string[0];
			if (editor != null)
			{
				// Accepting validates with true. Cancelling validates with false.
				errors = editor.Validate(true);
			}
			// Nothing happens, neither the result nor a warning, unless the host dialog's
			// IsAccepted returns true.
			if (Window.IsAccepted())
			{
				if (errors.IsEmpty())
				{
					this.Window.DialogResult = true;
				}
				else
				{
					this.CurrentDialog = MessageDialog.Warn(string.Join("\n", errors));
				}
			}
		}

		internal void CancelDialog()
		{
			// While a warning is open, Cancel closes only the warning.
			if (CurrentDialog != null)
			{
				if (CurrentDialog.Window != null)
					CurrentDialog.Window.Close();
			}
			else
			{
				string[] errors = new string[0];
				IValidableEditor editor = this.DialogContent as IValidableEditor;
				if (editor != null)
				{
					errors = editor.Validate(false);
				}
				if (errors.IsEmpty())
				{
					// The dialog closes with false only when validation returns no errors.
					// Otherwise it stays open behind a warning.
					this.Window.DialogResult = false;
				}
				else
				{
					this.CurrentDialog = MessageDialog.Warn(string.Join("\n", errors));
				}
			}
		}
	}
}
