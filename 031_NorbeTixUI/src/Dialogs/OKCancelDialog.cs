/*
 * Provides an OK/Cancel dialog built on SilverChildWindow, where a shared OKCancelPanel holds the
 * title label, the buttons and the caller's editor. Callers use either a static SetupDialog
 * factory or an instance SetupDialog overload, all of which lead to the six-argument version, and
 * then call Show. Show opens the usual child window, or when hosted from WinHost puts the panel
 * into a Popup instead. Once loaded, the editor or the OK button gets focus, and Ctrl+Enter and
 * Escape accept or cancel through the panel.
 */
using NorbeTix.UI.Controls;
using NorbeTix.UI.LocalServices;
using NorbeTix.UI.Themes;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;

namespace NorbeTix.UI.Dialogs
{
    public class OKCancelDialog : SilverChildWindow, IPersistPopupSize
    {
        protected readonly OKCancelPanel OkCancelPanel;
        private Popup p;
        protected string windowId = null;

        public OKCancelDialog()
        {
            OkCancelPanel = new OKCancelPanel();
            OkCancelPanel.Window = this;
            // Uses the base SilverChildWindow style instead of looking for one keyed to this
            // subclass.
            base.DefaultStyleKey = typeof( SilverChildWindow );
            Loaded += OnLoaded;
        }

        public Button CopyButton
        {
            get
            {
                return OkCancelPanel.CopyTextButton;
            }
        }

        #region Content

        public object DialogContent
        {
            get { return OkCancelPanel.DialogContent; }
            set { OkCancelPanel.DialogContent = value; }
        }

        /// <summary>
        /// Button captions and the label are stored as translation keys, not literal text. The
        /// label row is collapsed when the label is null, empty or whitespace.
        /// </summary>
        public static OKCancelDialog SetupDialog(string title , string label , string OKButtonText , string CancelButtonText)
        {
            OKCancelDialog dialog = new OKCancelDialog() { WindowTitle = title , OKButtonText = OKButtonText , CancelButtonText = CancelButtonText }; 
            dialog.OkCancelPanel.lbTitle.Visibility = string.IsNullOrWhiteSpace(label) ? Visibility.Collapsed : Visibility.Visible;
            TranslationHelper.SetTranslationKey( dialog.OkCancelPanel.lbTitle , label );
            return dialog;
        }

        /// <summary>
        /// Message-box form: only a centred OK button with a 9-unit top margin. The label text is
        /// set directly rather than as a translation key.
        /// </summary>
        public static OKCancelDialog SetupDialog(string title , string label)
        {
            OKCancelDialog dialog = new OKCancelDialog() { WindowTitle = title };
            dialog.OkCancelPanel.CancelButton.Visibility = Visibility.Collapsed;
            dialog.OkCancelPanel.OKButton.HorizontalAlignment = HorizontalAlignment.Center;
            Thickness margin = new Thickness( 0 , 9 , 0 , 0 );
            dialog.OkCancelPanel.OKButton.Margin = margin;
            dialog.OkCancelPanel.lbTitle.Visibility = string.IsNullOrWhiteSpace( label ) ? Visibility.Collapsed : Visibility.Visible;
            dialog.OkCancelPanel.lbTitle.Text = label;
            return dialog;
        }

        /// <summary>
        /// Each instance overload fills in defaults (OK caption, no window id, Size.Empty) and ends
        /// in the six-argument SetupDialog.
        /// </summary>
        public void SetupDialog(string title, string label, FrameworkElement editor , string windowId)
        {
            this.SetupDialog( title , label , "OK" ,  editor, windowId);
        }

        public void SetupDialog( string title , string label, FrameworkElement editor )
        {
            this.SetupDialog( title , label , "OK" , editor, null );
        }

        public void SetupDialog(string title, string label, string OKButtonText, FrameworkElement editor)
        {
            this.SetupDialog( title, label, OKButtonText, editor, null );
        }

        public void SetupDialog( string title , string label , FrameworkElement editor , string windowId , Size defaultSize)
        {
            this.SetupDialog(title,label,"OK",editor,windowId,defaultSize);
        }

        public void SetupDialog( string title , string label , string OKButtonText, FrameworkElement editor , string windowId )
        {
            this.SetupDialog(title,label,OKButtonText,editor,windowId,Size.Empty);
        }

        /// <param name="defaultSize">
        /// If this dialog will be opening and closing many times,
        /// set to Size.Empty so the previous size is used.
        /// </param>
        public void SetupDialog(string title, string label, string OKButtonText, FrameworkElement editor, string windowId , Size defaultSize )
        {
            // Size.Empty leaves DefaultWindowSize as it was, so a reused dialog keeps its earlier
            // size; any other size replaces it.
            if (defaultSize != Size.Empty)
            {
                this.DefaultWindowSize = defaultSize;
            }

            this.windowId = windowId;
            this.WindowTitle = title;
            OkCancelPanel.lbTitle.Visibility = string.IsNullOrWhiteSpace(label) ? Visibility.Collapsed : Visibility.Visible;
            OkCancelPanel.lbTitle.Text = label;
            this.OKButtonText = OKButtonText;
            this.DialogContent = editor;
            ThemeHelper.ApplyDefaultThemeStyle( editor );
        }

        private void OnLoaded( object sender, RoutedEventArgs e )
        {
            // Unsubscribes first so focus is set only on the first load, not each time the dialog
            // is loaded again.
            Loaded -= OnLoaded;
            // Focus goes to the editor only when it is a Control; other content, such as a plain
            // panel, leaves focus on OK.
            if( DialogContent is Control )
            {
                ( (Control)DialogContent ).Focus();
            }
            else
            {
                OkCancelPanel.OKButton.Focus();
            }
        }

        public string OKButtonText
        {
            // Reads and writes the button's translation key, so the caption actually shown depends
            // on TranslationHelper.
            get { return TranslationHelper.GetTranslationKey( OkCancelPanel.OKButton ); }
            set { TranslationHelper.SetTranslationKey( OkCancelPanel.OKButton, value ); }
        }

        public string CancelButtonText
        {
            get { return TranslationHelper.GetTranslationKey( OkCancelPanel.CancelButton ); }
            set { TranslationHelper.SetTranslationKey( OkCancelPanel.CancelButton, value ); }
        }

        /// <summary>
        /// Uses Collapsed rather than hidden, so a removed button takes no layout space.
        /// </summary>
        protected bool ShowCancelButton
        {
            get { return OkCancelPanel.CancelButton.Visibility == Visibility.Visible; }
            set { OkCancelPanel.CancelButton.Visibility = value ? Visibility.Visible : Visibility.Collapsed; }
        }

        protected bool ShowOkButton
        {
            get { return OkCancelPanel.OKButton.Visibility == Visibility.Visible; }
            set { OkCancelPanel.OKButton.Visibility = value ? Visibility.Visible : Visibility.Collapsed; }
        }

        public bool ShowCopyButton
        {
            get { return OkCancelPanel.CopyTextButton.Visibility == Visibility.Visible; }
            set { OkCancelPanel.CopyTextButton.Visibility = value ? Visibility.Visible : Visibility.Collapsed; }
        }

        #endregion

        /// <summary>
        /// The base dialog accepts unconditionally; the method is virtual so a subclass can return
        /// false.
        /// </summary>
        public virtual bool IsAccepted()
        {
            return true;
        }

        public override void Show()
        {
            // This path bypasses base.Show and so the SilverWindow entirely. The popup opens at
            // once and stays referenced in p.
            if( WinHostHelper.IsAppHostedFromWinHost )
            {
                OkCancelPanel.Window.Content = null; // remove the page so this can be added as a popup
                p = new Popup
                {
                    Child = OkCancelPanel,
                    IsOpen = true
                };
            }
            else
            {
                base.Show();
            }
        }

        public string WindowId
        {
            get
            {
                return this.windowId;
            }
        }

        protected override void OnKeyUp( KeyEventArgs e )
        {
            base.OnKeyUp( e );
            if( e.Handled
                == false )
            {
                // The bitwise test also accepts Ctrl combined with other modifiers, so
                // Ctrl+Shift+Enter confirms as well.
                if( ( Keyboard.Modifiers & ModifierKeys.Control ) > 0
                    && e.Key == Key.Enter )
                {
                    DialogConfirmed();
                }
                else if( e.Key == Key.Escape )
                {
                    DialogCanceled();
                }
                // Every key that arrives unhandled is marked handled here, whether or not it was
                // Ctrl+Enter or Escape.
                e.Handled = true;
            }
        }

        protected void DialogConfirmed()
        {
            OkCancelPanel.AcceptDialog();
        }

        protected void DialogCanceled()
        {
            OkCancelPanel.CancelDialog();
        }

        /// <summary>
        /// OnKeyUp does not check this flag before calling DialogConfirmed.
        /// </summary>
        public bool IsOkButtonEnabled
        {
            get
            {
                return OkCancelPanel.OKButton.IsEnabled;
            }
            set
            {
                OkCancelPanel.OKButton.IsEnabled = value;
            }
        }
    }
}
