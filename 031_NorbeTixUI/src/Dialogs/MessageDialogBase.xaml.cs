/*
 * Supplies the shared content of a message dialog: the message text, an icon chosen from four
 * embedded images, and a row of buttons generated from the MessageDialogButton flags. Setting
 * Buttons rebuilds the row by reflecting over the enum's constants and keeping each one whose bits
 * are all present in the selected value. A click parses the button's tag back into the enum,
 * stores it as the result, and sets DialogResult on the hosting window. The derived class supplies
 * that window.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using NorbeTix.UI.Controls.Layers;
using NorbeTix.UI.Core;
using NorbeTix.UI.Themes;

namespace NorbeTix.UI.Dialogs
{
    public abstract partial class MessageDialogBase : UserControl
    {
        private SilverWindowBase window;

        private MessageDialogButton buttons = MessageDialogButton.OK;
        private MessageDialogButton result;
        private MessageDialogIcon dialogIcon;
        private const string IMG_ERROR = "/Decisions.SL.UI;component/Dialogs/Images/error.png";
        private const string IMG_INFO = "/Decisions.SL.UI;component/Dialogs/Images/information.png";
        private const string IMG_WARN = "/Decisions.SL.UI;component/Dialogs/Images/warning.png";
        private const string IMG_QUESTION = "/Decisions.SL.UI;component/Dialogs/Images/question.png";

        protected MessageDialogBase(string title)
        {
            InitializeComponent();
        }

        public SilverWindowBase Window
        {
            get { return window; }
            protected set { window = value; }
        }

        /// <summary>
        /// Loads an image from the application's resource stream by relative URI and decodes it
        /// into a new bitmap on every call.
        /// </summary>
        private static BitmapImage GetBitmapImage(string resourcePath)
        {
            var resource = Application.GetResourceStream(new Uri(resourcePath, UriKind.Relative));
            var bitmap = new BitmapImage();
            bitmap.SetSource(resource.Stream);
            return bitmap;
        }

        public MessageDialogButton Buttons
        {
            get { return buttons; }
            set
            {
                buttons = value;
                UpdateView();
            }
        }

        public MessageDialogButton MessageDialogResult
        {
            get { return result; }
            set { result = value; }
        }

        public MessageDialogIcon DialogIcon
        {
            get { return dialogIcon; }
            set
            {
                this.imgIcon.Visibility = Visibility.Visible;
                // Any value outside the four known icons collapses the image and clears its
                // source; dialogIcon stores the value either way.
                switch (value)
                {
                    case MessageDialogIcon.Error:
                        this.imgIcon.Source = GetBitmapImage(IMG_ERROR);
                        break;
                    case MessageDialogIcon.Warning:
                        this.imgIcon.Source = GetBitmapImage(IMG_WARN);
                        break;
                    case MessageDialogIcon.Question:
                        this.imgIcon.Source = GetBitmapImage(IMG_QUESTION);
                        break;
                    case MessageDialogIcon.Information:
                        this.imgIcon.Source = GetBitmapImage(IMG_INFO);
                        break;
                    default:
                        this.imgIcon.Visibility = Visibility.Collapsed;
                        this.imgIcon.Source = null;
                        break;
                }
                dialogIcon = value;
            }
        }

        /// <summary>
        /// Requires Application.Current to implement ISilverApplication; otherwise the cast throws.
        /// </summary>
        public static string ApplicationName
        {
            get { return ((ISilverApplication)Application.Current).ApplicationName; }
        }

        #region View methods

        private void UpdateView()
        {
            IEnumerable<string> buttons = GetSelectedButtons();
            // Clearing first lets Buttons be set more than once without old buttons piling up.
            this.buttonsPanel.Children.Clear();

            int i = 0;
            foreach (string text in buttons)
            {
                var btn = new Button();
                ThemeManager.SetStyleKey(btn, "Button");
                btn.Content = text;
                btn.Width = 75;
                btn.Height = 23;
                btn.Margin = new Thickness(5, 12, 0, 0);
                btn.Tag = text;
                btn.Click += btn_Click;
                System.Windows.Input.KeyboardNavigation.SetTabNavigation(btn, System.Windows.Input.KeyboardNavigationMode.Cycle);
                btn.IsTabStop = true;
                // Focus on the first button is queued on the dispatcher, so it runs after the
                // button has been added to the panel.
                if (i == 0)
                    Dispatcher.BeginInvoke(() => btn.Focus());

                // Tab order follows the order in which the names come back from
                // GetSelectedButtons.
                btn.TabIndex = i++;

                this.buttonsPanel.Children.Add(btn);
            }
        }

        #endregion

        private void btn_Click(object sender, RoutedEventArgs e)
        {
            string buttonName = (e.OriginalSource as Button).Tag as string;
            // The tag holds the enum member name, which is parsed case-sensitively. The result is
            // stored before DialogResult is set, so anything that setting triggers already sees
            // the chosen button.
            this.result = (MessageDialogButton)Enum.Parse(typeof(MessageDialogButton), buttonName, false);

            if (this.Window != null)
                this.Window.DialogResult = true;
        }

        private IEnumerable<string> GetSelectedButtons()
        {
            var selectedButtons = new List<string>();
            int selectedButtonsValue = Convert.ToInt32(this.Buttons, CultureInfo.InvariantCulture);
            var buttonValues = new List<object>();
            // Literal fields of the enum type are exactly its named constants; the instance
            // backing field is excluded.
            IEnumerable<FieldInfo> flags = typeof(MessageDialogButton).GetFields().Where(field => field.IsLiteral);
            object currentFlagValue;

            foreach (FieldInfo field in flags)
            {
                currentFlagValue = field.GetValue(typeof(MessageDialogButton));
                buttonValues.Add(currentFlagValue);
            }


            int currentButtonValue;
            foreach (object value in buttonValues)
            {
                currentFlagValue = value;
                currentButtonValue = Convert.ToInt32(currentFlagValue);
                // A constant is kept when all of its bits are set in the selection. With a
                // selected value of 6, constants 2, 4 and 6 pass and 1 does not; a constant of 0
                // always passes.
                if (currentButtonValue == (selectedButtonsValue & currentButtonValue))
                    selectedButtons.Add(Enum.GetName(typeof(MessageDialogButton), currentButtonValue));
            }

            return selectedButtons;
        }

        public string Message
        {
            get { return this.lbMessage.Text; }
            set { this.lbMessage.Text = value; }
        }
    }
}
