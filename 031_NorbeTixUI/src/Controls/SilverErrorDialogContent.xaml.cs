namespace NorbeTix.UI.Controls {
    using System.IO;
    using System.Text;
    using System.Windows.Resources;
    using NorbeTix.UI.LocalServices;
    using TorveNor.SL;
    using System;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Ink;
    using System.Windows.Media.Animation;
    using System.Windows.Media.Imaging;

    /// <summary>
    /// Silverlight control. Must be used as content of SilverErrorDialog.
    /// </summary>
    public partial class SilverErrorDialogContent : UserControl {

        /// <summary>
        /// Initializes a new instance of the <see cref="SilverErrorDialogContent"/> class.
        /// </summary>
        public SilverErrorDialogContent() {
            InitializeComponent();

            imgIcon.Source = GetBitmapImage(IMG_ERROR);

            // A null PortalSettings leaves the details link visible; only an explicit false
            // setting hides it.
            if (LocalServicesHelper.PortalSettingsService.PortalSettings != null &&
                !LocalServicesHelper.PortalSettingsService.PortalSettings.ShowDetailLinkOnErrorDialog) {
                lnkViewDetails.Visibility = Visibility.Collapsed;
            }
        }      

        /// <summary>
        /// Initializes a new instance of the <see cref="SilverErrorDialogContent"/> class.
        /// </summary>
        /// <param name="ex">The ex.</param>
        /// <param name="title">The title.</param>
        /// <param name="description">The description.</param>
        public SilverErrorDialogContent(Exception ex, string title, string description) {
            InitializeComponent();

            imgIcon.Source = GetBitmapImage(IMG_ERROR);

            // Same rule as the parameterless constructor: the link is hidden only when settings
            // exist and turn it off.
            if (LocalServicesHelper.PortalSettingsService.PortalSettings != null &&
                !LocalServicesHelper.PortalSettingsService.PortalSettings.ShowDetailLinkOnErrorDialog) {
                lnkViewDetails.Visibility = Visibility.Collapsed;
            }
            
            exception = ex;
            this.title = title;
            this.description = description;
        }

        /// <summary>
        /// The path must name a resource in the application package; a missing resource gives a
        /// null StreamResourceInfo and the Stream access throws.
        /// </summary>
        private static BitmapImage GetBitmapImage(string resourcePath) {
            StreamResourceInfo resource = Application.GetResourceStream(new Uri(resourcePath, UriKind.Relative));
            BitmapImage image = new BitmapImage();
            image.SetSource(resource.Stream);
            return image;
        }

        private const string IMG_ERROR = "/Decisions.SL.UI;component/Dialogs/Images/error.png";

        private Exception exception;
        private string title;
        private string description;

        /// <summary>
        /// Title falls back to "Error", and Description to the exception message, so a dialog built
        /// without arguments still opens a popup with empty details.
        /// </summary>
        private void lnkViewDetails_Click(object sender, RoutedEventArgs e) {
            new SilverErrorPopup {
                HasCloseButton = true,
                Title = this.title ?? "Error",
                Description = this.description ?? (this.exception == null ? String.Empty : this.exception.Message),
                Details = this.exception == null ? String.Empty : this.exception.ToString()
            }.Show();
        }
    }

    /// <summary>
    /// Child window for displaying exceptions information.
    /// </summary>
    public class SilverErrorPopup: SilverChildWindow {

        static TorveNor.Log logger = NorbeTix.UI.Logging.SilverLog.CreateLog("Unhandled Exception");

        private SilverErrorPopupContent content;

        /// <summary>
        /// Initializes a new instance of the <see cref="SilverErrorPopup"/> class.
        /// </summary>
        public SilverErrorPopup() {
            // it is better to call it explicitely
            NorbeTix.UI.Themes.ThemeManager.SetStyleKey(this.window.Content, "SilverErrorPopup");

            CanClose = true;
            CanMove = true;
            CanResize = true;

            // The content is created here and never replaced, so the null checks in the
            // pass-through properties only matter if this assignment is removed.
            Content = content = new SilverErrorPopupContent() {
            };

            // The content only raises button clicks; copying and mailing need the window's Title,
            // which lives on this class, so the handlers are supplied from here.
            content.CopyActionHandler = new Action(CopyError);
            content.EmailActionHandler = new Action(EmailError);

            DefaultWindowSize = new Size(400, 350);
        }

        /// <summary>
        /// Gets or sets the description.
        /// </summary>
        /// <value>The description.</value>
        public string Description {
            get {
                return content != null ? content.Description : null;
            }
            set {
                if (content != null)
                    content.Description = value;
            }
        }

        /// <summary>
        /// Gets or sets the details.
        /// </summary>
        /// <value>The details.</value>
        public string Details {
            get {
                return content != null ? content.Details : null;
            }
            set {
                if (content != null)
                    content.Details = value;
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether this instance has close button.
        /// </summary>
        /// <value><c>true</c> if this instance has close button; otherwise, <c>false</c>.</value>
        public bool HasCloseButton {
            get { return CanClose; }
            set { CanClose = value; }
        }

        /// <summary>
        /// Gets or sets the title.
        /// </summary>
        /// <value>The title.</value>
        public string Title {
            get { return WindowTitle; }
            set { WindowTitle = value; }
        }

        /// <summary>
        /// Gets or sets a value indicating whether [play sound].
        /// </summary>
        /// <value><c>true</c> if [play sound]; otherwise, <c>false</c>.</value>
        public bool PlaySound {
            get {
                return content != null ? content.PlaySound : false;
            }
            set {
                if (content != null)
                    content.PlaySound = value;
            }
        }

        /// <summary>
        /// Shows the exception safely so that if anything goes wrong we can still see the exception in a message box.
        /// </summary>
        /// <param name="ex">The ex.</param>
        public static void ShowExceptionSafely(Exception ex) {
            if (!CanShowException())
                return;

            // This path skips logging and the themed popup and only lists each message down the
            // InnerException chain, one per line, so it still works when the richer dialogs cannot
            // be built.
            SilverDispatcher.Send(new Action(() => {
                StringBuilder sb = new StringBuilder();
                for (Exception ex2 = ex; ex2 != null; ex2 = ex2.InnerException) {
                    sb.AppendLine(ex2.Message);
                }
                MessageBox.Show(sb.ToString(), "Portal fatal error", MessageBoxButton.OK);
            }));
        }

        /// <summary>
        /// Shows the exeption.
        /// </summary>
        /// <param name="ex">The ex.</param>
        public static void ShowExeption(Exception ex) {
            ShowException(null, null, ex);
        }

        /// <summary>
        /// Shows the exeption.
        /// </summary>
        /// <param name="title">The title.</param>
        /// <param name="ex">The ex.</param>
        public static void ShowExeption(string title, Exception ex) {
            ShowException(title, null, ex);
        }
        
        /// <summary>
        /// Shows the exception.
        /// </summary>
        /// <param name="title">The title.</param>
        /// <param name="description">The description.</param>
        /// <param name="ex">The ex.</param>
        public static void ShowException(string title, string description, Exception ex) {
            if (!CanShowException())
                return;

            // Logging happens on the calling thread before the hand-off to the UI thread; a null
            // exception is not logged but a dialog is still shown.
            if (ex != null)
                LogException(ex);

            // The developer-errors setting is read here, before dispatching, and passed along as a
            // plain bool.
            var info = LocalServices.LocalServicesHelper.PortalSettingsService.GetBasicPortalSetupInfo();
            bool showDeveloperLevelErrors = info != null && info.ShowDeveloperLevelErrors;
            SilverDispatcher.Send<Exception, string, string, bool>(Popups, ex, title, description, showDeveloperLevelErrors);
        }

        /// <summary>
        /// The checks run in a fixed order: a session error logs out and shows nothing, then
        /// business and security messages get a plain warning, and only then is developer mode
        /// considered.
        /// </summary>
        private static void Popups(Exception ex, string title, string description, bool showDeveloperLevelErrors) {
            // Matching is on message text, so a server message that merely mentions this type name
            // also triggers a logout.
            if (ex != null && !String.IsNullOrEmpty(ex.Message) && ex.Message.Contains("InvalidUserSessionException")) {
                LocalServices.LocalServicesHelper.NavigationService.Logout();
            }
            else {
                // Checked again because the application may have started shutting down between the
                // call and this dispatched run.
                if (!CanShowException()) return;

                if (ex != null && !String.IsNullOrEmpty(ex.Message) &&
                    (ex.Message.Contains("[BusinessRule]") || ex.Message.Contains("[SecurityException]"))) {

                    //Remove the special identifiers from the exception message
                    string errorMessage = ex.Message.Replace("[BusinessRule]", String.Empty).Replace("[SecurityException]", String.Empty);

                    NorbeTix.UI.Dialogs.MessageDialog.Show(
                        title ?? "Error",
                        errorMessage,
                        NorbeTix.UI.Dialogs.MessageDialogButton.OK,
                        NorbeTix.UI.Dialogs.MessageDialogIcon.Warning,
                        null);
                }
                else {
                    // with developer-level errors enabled we show the stacktrace, in all other cases we don't
                    if (showDeveloperLevelErrors) {
                        new SilverErrorPopup {
                            HasCloseButton = true,
                            Title = title ?? "Error",
                            Description = description ?? (ex == null ? String.Empty : ex.Message),
                            Details = ex == null ? String.Empty : ex.ToString()
                        }.Show();
                    }
                    else {
                        SilverErrorDialog errorDialog = new SilverErrorDialog(ex, title, description);
                        errorDialog.Show();
                    }
                }
            }
        }

        /// <summary>
        /// With no SilverApplication registered, errors are still shown.
        /// </summary>
        private static bool CanShowException() {
            // If the ZALVOVEX is offline or in the shutdown process, we cannot show error dialogs
            if (LocalServices.LocalServicesHelper.SilverApplication != null) {
                if (LocalServices.LocalServicesHelper.SilverApplication.IsShutingDown ||
                    !LocalServices.LocalServicesHelper.SilverApplication.IsZALVOVEXAvailable) {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Shows the error popup.
        /// </summary>
        /// <param name="ex">The ex.</param>
        public static void ShowErrorPopup(Exception ex) {
            if (!CanShowException())
                return;

            // Re-enters itself on the UI thread, where the checks run again before the popup is
            // created.
            if (!TorveNor.SL.SilverDispatcher.IsOnUIThread) {
                TorveNor.SL.SilverDispatcher.Send(ShowErrorPopup, ex);
                return;
            }

            LogException(ex);

            new SilverErrorPopup {    
                HasCloseButton = true,
                Title = "Error",
                Description = ex == null ? String.Empty : ex.Message,
                Details = ex == null ? String.Empty : ex.ToString()
            }.Show();
        }

        /// <summary>
        /// Sends the exception to the logging service.
        /// </summary>
        /// <param name="ex">The exception that was thrown.</param>
        public static void LogException(Exception ex)
        {
            if (logger != null)
                logger.LogException(null, ex);
        }

        private void CopyError() {
            string errorDescription = FormatError();

            NorbeTix.UI.ClipboardUtils.SetText(errorDescription);
        }

        private void EmailError() {
            string notificationText = FormatError();
            // The message text is built on the UI thread from the window's properties; only the
            // service call runs on the background thread.
            TorveNor.SL.SilverDispatcher.StartSafeThread(() => {
                TorveNor.ServiceLayer.Services.Notifications.INotificationService client = TorveNor.ServiceLayer.Services.Notifications.NotificationService.Instance;
                client.SendNotificationToServerAdmin(
                    NorbeTix.UI.SilverServices.Context,
                    new TorveNor.ServiceLayer.Services.Notifications.NotificationMessage() {
                        From = LocalServicesHelper.AccountService.Account.EmailAddress,
                        Subject = "Silverdark error",
                        Text = notificationText
                    });
            });
        }

        /// <summary>
        /// Example output with Title "Error": three labelled lines, "Error type   : Error", then
        /// the description, then the details, each ending with a line break.
        /// </summary>
        private string FormatError() {
            StringBuilder sb = new StringBuilder();
            sb.AppendFormat("Error type   : {0}", Title).AppendLine();
            sb.AppendFormat("Error info   : {0}", Description).AppendLine();
            sb.AppendFormat("Error details: {0}", Details).AppendLine();
            return sb.ToString();
        }
    }

    /// <summary>
    /// Content of Error Popup.
    /// </summary>
    [TemplatePart(Name = "PART_EmailButton", Type = typeof(Button))]
    [TemplatePart(Name = "PART_CopyButton", Type = typeof(Button))]
    public class SilverErrorPopupContent: ContentControl {

        /// <summary>
        /// The description property.
        /// </summary>
        public static readonly DependencyProperty DescriptionProperty = DependencyProperty.Register("Description", typeof(string), typeof(SilverErrorPopupContent), null);

        /// <summary>
        /// The details property.
        /// </summary>
        public static readonly DependencyProperty DetailsProperty = DependencyProperty.Register("Details", typeof(string), typeof(SilverErrorPopupContent), null);

        /// <summary>
        /// The play sound property.
        /// </summary>
        public static readonly DependencyProperty PlaySoundProperty = DependencyProperty.Register("PlaySound", typeof(bool), typeof(SilverErrorPopupContent), new PropertyMetadata(false));

        private Button btnCopy;
        private Button btnEmail;

        /// <summary>
        /// Action handler for Copy button
        /// </summary>
        public Action CopyActionHandler;

        /// <summary>
        /// Action handler for Email button
        /// </summary>
        public Action EmailActionHandler;

        /// <summary>
        /// Initializes a new instance of the <see cref="SilverErrorPopupContent"/> class.
        /// </summary>
        public SilverErrorPopupContent() {
            // it is better to call it explicitely
            NorbeTix.UI.Themes.ThemeManager.SetStyleKey(this, "SilverErrorPopupContent");
        }

        /// <summary>
        /// When overridden in a derived class, is invoked whenever application code or internal processes (such as a rebuilding layout pass) call <see cref="M:System.Windows.Controls.Control.ApplyTemplate"/>. In simplest terms, this means the method is called just before a UI element displays in an application. For more information, see Remarks.
        /// </summary>
        public override void OnApplyTemplate() {
            // The template can be applied more than once, so the old part's handler is removed
            // before the new part is looked up, which avoids duplicate clicks.
            base.OnApplyTemplate();

            // may be called several times
            if (btnCopy != null)
                btnCopy.Click -= OnButtonCopyClick;

            // A template without PART_CopyButton simply has no copy action; nothing fails.
            btnCopy = GetTemplateChild("PART_CopyButton") as Button;
            if (btnCopy != null)
                btnCopy.Click += OnButtonCopyClick;

            if (btnEmail != null)
                btnEmail.Click -= OnButtonEmailClick;

            btnEmail = GetTemplateChild("PART_EmailButton") as Button;
            if (btnEmail != null)
                btnEmail.Click += OnButtonEmailClick;
        }

        /// <summary>
        /// Gets or sets the description.
        /// </summary>
        /// <value>The description.</value>
        public string Description {
            get {
                return (string)GetValue(DescriptionProperty);
            }
            set {
                SetValue(DescriptionProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets the details.
        /// </summary>
        /// <value>The details.</value>
        public string Details {
            get {
                return (string)GetValue(DetailsProperty);
            }
            set {
                SetValue(DetailsProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether [play sound].
        /// </summary>
        /// <value><c>true</c> if [play sound]; otherwise, <c>false</c>.</value>
        public bool PlaySound {
            get {
                return (bool)GetValue(PlaySoundProperty);
            }
            set {
                SetValue(PlaySoundProperty, value);
            }
        }

        /// <summary>
        /// Clicks do nothing until the owning window assigns a handler.
        /// </summary>
        void OnButtonCopyClick(object sender, RoutedEventArgs e) {
            if (CopyActionHandler != null)
                CopyActionHandler();
        }

        void OnButtonEmailClick(object sender, RoutedEventArgs e) {
            if (EmailActionHandler != null)
                EmailActionHandler();
        }
    }
}
