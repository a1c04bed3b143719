/*
 * A time-of-day picker control that keeps an hour slider, a minute slider, an AM/PM pair of
 * borders and a text box in agreement, and raises SelectedTimeChanged when the user changes any of
 * them. The sliders hold the hour within a period, and isAM holds the period. The text box holds
 * the full 24-hour time, formatted by GetTimeFormat. Each write from one view to another detaches
 * the target's change handler first, so updates never echo back. A time set before the template is
 * applied is parked in pendingTime and applied at the end of OnApplyTemplate.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using NorbeTix.UI.LocalServices;
using NorbeTix.UI.Themes;
using TorveNor.ServiceLayer.Services.Portal;
using System.Globalization;

namespace NorbeTix.UI.Controls
{
    public class TimeSelector : ContentControl
    {
        private Border borderInactiveAM;
        private Border borderInactivePM;
        private Border borderSelectedAM;
        private Border borderSelectedPM;
        private TextBlock txtAM;
        private TextBlock txtPM;
        private Slider sliderHours;
        private Slider sliderMinutes;
        private Button nowButton;
        private TextBox txtBoxTime;
        /// <summary>
        /// Null until OnApplyTemplate calls SelectAM; while null, the slider handlers treat the
        /// period as PM, and GetSelectedTime returns midnight.
        /// </summary>
        private bool? isAM = null;
        /// <summary>
        /// A time set before the template parts exist, applied once the template is applied.
        /// </summary>
        private DateTime? pendingTime = null;

        public event EventHandler<EventArgs> SelectedTimeChanged;
        public event EventHandler<EventArgs> NowButtonClicked;

        public TimeSelector()
        {
            ThemeManager.SetStyleKey(this, "TimeSelector");
            this.Loaded += new RoutedEventHandler(TimeSelector_Loaded);
        }

        #region Dependency Properties

        public static readonly DependencyProperty PresetDisplayTimeProperty =
        DependencyProperty.Register("PresetDisplayTime", typeof(DateTime), typeof(TimeSelector), null);

        #endregion Dependency Properties

        #region Properties

        /// <summary>
        /// Reading builds the time from the sliders and isAM. Writing goes through SetTime, which
        /// updates sliders and text but does not raise SelectedTimeChanged.
        /// </summary>
        public DateTime SelectedTime { get { return GetSelectedTime(); } set { SetTime(value); } }

        public DateTime PresetDisplayTime
        {
            // The property is registered with no metadata, so its default is DateTime.MinValue,
            // which TimeSelector_Loaded treats as "no preset".
            get { return (DateTime)GetValue(PresetDisplayTimeProperty); }
            set { SetValue(PresetDisplayTimeProperty, value); }
        }

        #endregion Properties

        #region Public Methods

        public void Initialize(DateTime dateTime)
        {
            this.SelectedTime = dateTime;
        }

        #endregion Public Methods

        #region Overriden Methods

        /// <summary>
        /// applies the initial template to the time selector control
        /// </summary>
        public override void OnApplyTemplate()
        {
            // Each part is unhooked from the previous template's element before being looked up
            // again, so a re-applied template leaves no handlers on old elements and never
            // subscribes twice. A part missing from the template stays null.
            base.OnApplyTemplate();
            if (borderInactiveAM != null)
            {
                borderInactiveAM.MouseLeftButtonUp -= borderInactiveAM_MouseLeftButtonUp;
            }
            borderInactiveAM = GetTemplateChild("borderInactiveAM") as Border;
            if (borderInactiveAM != null)
            {
                borderInactiveAM.MouseLeftButtonUp += borderInactiveAM_MouseLeftButtonUp;
            }
            if (borderInactivePM != null)
            {
                borderInactivePM.MouseLeftButtonUp -= borderInactivePM_MouseLeftButtonUp;
            }
            borderInactivePM = GetTemplateChild("borderInactivePM") as Border;
            if (borderInactivePM != null)
            {
                borderInactivePM.MouseLeftButtonUp += borderInactivePM_MouseLeftButtonUp;
            }
            if (nowButton != null)
            {
                nowButton.Click -= nowButton_Click;
            }
            nowButton = GetTemplateChild("NowButton") as Button;
            if (nowButton != null)
            {
                nowButton.Click += nowButton_Click;
            }

            if (txtBoxTime != null)
            {
                txtBoxTime.TextChanged -= txtBoxTime_TextChanged;
            }
            txtBoxTime = GetTemplateChild("txtBoxTime") as TextBox;
            if (txtBoxTime != null)
            {
                txtBoxTime.TextChanged += txtBoxTime_TextChanged;
            }
            if (sliderHours != null)
            {
                sliderHours.ValueChanged -= sliderHours_ValueChanged;
            }
            sliderHours = GetTemplateChild("sliderHours") as Slider;
            if (sliderHours != null)
            {
                sliderHours.ValueChanged += sliderHours_ValueChanged;
            }
            if (sliderMinutes != null)
            {
                sliderMinutes.ValueChanged -= sliderMinutes_ValueChanged;
            }
            sliderMinutes = GetTemplateChild("sliderMinutes") as Slider;
            if (sliderMinutes != null)
            {
                sliderMinutes.ValueChanged += sliderMinutes_ValueChanged;
            }
            // The template must supply these four elements, because SelectAM and SelectPM set
            // their properties without null checks.
            borderSelectedAM = GetTemplateChild("borderSelectedAM") as Border;
            borderSelectedPM = GetTemplateChild("borderSelectedPM") as Border;
            txtAM = GetTemplateChild("txtAM") as TextBlock;
            txtPM = GetTemplateChild("txtPM") as TextBlock;
            // Defaults the period to AM before any pending time is applied. SetTimeOnSliders then
            // switches to PM if that time is 12:00 or later.
            SelectAM();
            if (pendingTime.HasValue)
            {
                // Cleared before SetTime so that a call made while parts are still missing
                // re-parks only the new value.
                DateTime time = pendingTime.Value;
                pendingTime = null;
                SetTime(time);
            }
        }

        #endregion Overriden Methods

        #region Event Handlers

        private void TimeSelector_Loaded(object sender, System.Windows.RoutedEventArgs e)
        {
            // Loaded may fire before the template parts exist, in which case SetTime defers the
            // preset through pendingTime.
            if (this.PresetDisplayTime != DateTime.MinValue)
                this.SelectedTime = this.PresetDisplayTime;
        }

        private void sliderMinutes_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            // Recomputes the text from both sliders. For example, PM with the hour slider at 3 and
            // the minute slider at 45 gives 15:45. The text write does not trigger
            // txtBoxTime_TextChanged.
            if (isAM.HasValue && isAM.Value)
                SetTimeOnTextBoxFromValues((int)sliderHours.Value, (int)sliderMinutes.Value);
            else
                SetTimeOnTextBoxFromValues((int)sliderHours.Value + 12, (int)sliderMinutes.Value);

            if (this.SelectedTimeChanged != null)
                this.SelectedTimeChanged(this, new EventArgs());
        }

        private void sliderHours_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            if (isAM.HasValue && isAM.Value)
                SetTimeOnTextBoxFromValues((int)sliderHours.Value, (int)sliderMinutes.Value);
            else
                SetTimeOnTextBoxFromValues((int)sliderHours.Value + 12, (int)sliderMinutes.Value);

            if (this.SelectedTimeChanged != null)
                this.SelectedTimeChanged(this, new EventArgs());
        }

        void txtBoxTime_TextChanged(object sender, TextChangedEventArgs e)
        {
            // Blank or unparseable text is ignored, leaving sliders and period as they were while
            // the user types.
            DateTime? time = GetTimeFromTextBox();
            if (time == null)
                return;

            DateTime selectedTime = GetSelectedTime();
            // DateTime.TryParse fills in today's date when the text holds only a time. The
            // comparison therefore hinges on hour, minute and second, and a text value with
            // nonzero seconds never equals the slider time, which always has 0 seconds.
            if (time != selectedTime)
            {
                // Moves the sliders and possibly the period to match the text, without rewriting
                // the text the user is editing.
                this.SetTimeOnSliders(time.Value);
                if (this.SelectedTimeChanged != null)
                    this.SelectedTimeChanged(this, new EventArgs());
            }
        }

        private void nowButton_Click(object sender, RoutedEventArgs e)
        {
            // If the template parts are missing, SetTime only parks the time, yet both events
            // below are still raised. SelectedTimeChanged fires before NowButtonClicked.
            SetTime(DateTime.Now);

            if (SelectedTimeChanged != null)
                SelectedTimeChanged(this, new EventArgs());
            if (NowButtonClicked != null)
                NowButtonClicked(this, new EventArgs());
        }

        private void borderInactivePM_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // Clicking the period that is already selected does nothing and raises no event.
            if (isAM == false)
                return;
            SelectPM();
            // The sliders keep their within-period values. Only the text's hour moves by 12; for
            // example, 9:30 becomes 21:30.
            SwitchPeriodOnTextBox();

            if (SelectedTimeChanged != null)
                SelectedTimeChanged(this, new EventArgs());
        }

        private void borderInactiveAM_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            if (isAM == true)
                return;
            SelectAM();
            SwitchPeriodOnTextBox();

            if (SelectedTimeChanged != null)
                SelectedTimeChanged(this, new EventArgs());
        }

        #endregion Event Handlers

        #region Private Methods

        private void SwitchPeriodOnTextBox()
        {
            // Flips the hour by 12 in whichever direction the parsed text calls for, regardless of
            // the new isAM, so it relies on the text matching the period before the click.
            // Unparseable text is left untouched.
            DateTime? time = GetTimeFromTextBox();
            if (time != null)
            {
                int hour = time.Value.Hour;
                int minute = time.Value.Minute;
                if (hour < 12)
                    SetTimeOnTextBoxFromValues(hour + 12, minute);
                else
                    SetTimeOnTextBoxFromValues(hour - 12, minute);

            }
        }

        /// <summary>
        /// get the current date from the slider controls
        /// </summary>
        private DateTime GetSelectedTime()
        {
            //Check the slider controls for the time they represent
            int hours = 0;
            int minutes = 0;
            // If the period is unknown or a slider is missing, hours and minutes stay 0, so the
            // result is today at midnight.
            if (isAM != null && sliderHours != null && sliderMinutes != null)
            {
                if ((bool)isAM)
                {
                    hours = (int)sliderHours.Value;
                }
                else
                {
                    hours = ((int)sliderHours.Value + 12);
                }

                minutes = (int)sliderMinutes.Value;
            }
            // Always uses today's date and 0 seconds; only hour and minute come from the sliders.
            return new DateTime(
                DateTime.Now.Year,
                DateTime.Now.Month,
                DateTime.Now.Day,
                hours,
                minutes,
                0);
        }

        /// <summary>
        /// set the time selected
        /// </summary>
        private void SetTime(DateTime time)
        {
            // The text box is needed as well as the sliders, because SetTimeOnTextBox unhooks its
            // event without a null check.
            if (sliderHours == null || sliderMinutes == null || txtBoxTime == null)
            {
                // Only the most recent time set before the template is applied is kept.
                pendingTime = time;
                return;
            }
            SetTimeOnSliders(time);
            SetTimeOnTextBox(time);
        }

        private void SelectAM()
        {
            // Updates the period flag and its visual state together. The white and gray brushes
            // are set in code and override any template foreground.
            isAM = true;
            borderSelectedAM.Visibility = Visibility.Visible;
            txtAM.Foreground = new SolidColorBrush(Colors.White);

            borderSelectedPM.Visibility = Visibility.Collapsed;
            txtPM.Foreground = new SolidColorBrush(Colors.Gray);
        }

        private void SelectPM()
        {
            isAM = false;
            borderSelectedAM.Visibility = Visibility.Collapsed;
            txtAM.Foreground = new SolidColorBrush(Colors.Gray);

            borderSelectedPM.Visibility = Visibility.Visible;
            txtPM.Foreground = new SolidColorBrush(Colors.White);
        }

        /// <summary>
        /// sets the values of the text box from the given values
        /// </summary>
        private void SetTimeOnTextBoxFromValues(int hour, int minute)
        {
            // The hour must be 0–23, or the DateTime constructor throws.
            DateTime dt = new DateTime(
                DateTime.Now.Year,
                DateTime.Now.Month,
                DateTime.Now.Day,
                hour,
                minute,
                0);
            SetTimeOnTextBox(dt);
        }

        private void SetTimeOnTextBox(DateTime dateTime)
        {
            // Detaching stops this programmatic write from being parsed back into the sliders and
            // raising SelectedTimeChanged.
            txtBoxTime.TextChanged -= txtBoxTime_TextChanged;
            txtBoxTime.Text = dateTime.ToString(GetTimeFormat(), CultureInfo.CurrentCulture);
            txtBoxTime.TextChanged += txtBoxTime_TextChanged;
        }

        private String GetTimeFormat()
        {
            // The culture's short time pattern is used when no portal setup info is returned, or
            // when its TimeFormat matches none of the cases.
            String timeFormat = System.Globalization.CultureInfo.CurrentCulture.DateTimeFormat.ShortTimePattern;

            // Queried on every text write, so a change to the portal setting shows up at the next
            // update.
            BasicPortalSetupInfo info = LocalServicesHelper.PortalSettingsService.GetBasicPortalSetupInfo();
            if (info != null)
            {
                switch (info.TimeFormat)
                {
                    case TimeFormats.Default:
                        timeFormat = System.Globalization.CultureInfo.CurrentCulture.DateTimeFormat.ShortTimePattern;
                        break;
                    case TimeFormats.Use24HourFormat:
                        // Both fixed formats include seconds, which GetTimeFromTextBox parses back
                        // in.
                        timeFormat = "H:mm:ss";
                        break;
                    case TimeFormats.Use12HourFormat:
                        timeFormat = "h:mm:ss tt";
                        break;
                }
            }
            return timeFormat;
        }

        private DateTime? GetTimeFromTextBox()
        {
            if (String.IsNullOrWhiteSpace(txtBoxTime.Text))
                return null;

            DateTime temp;
            // Parses with the current culture and accepts any format it recognises, not only the
            // one GetTimeFormat produced.
            bool success = DateTime.TryParse(txtBoxTime.Text, out temp);
            if (success)
                return temp;

            return null;
        }

        /// <summary>
        /// sets the values on the sliders based on the given time
        /// </summary>
        private void SetTimeOnSliders(DateTime time)
        {
            // Detached so that setting the slider values neither rewrites the text nor raises
            // SelectedTimeChanged.
            sliderHours.ValueChanged -= sliderHours_ValueChanged;
            sliderMinutes.ValueChanged -= sliderMinutes_ValueChanged;

            // Hours 0–11 map to AM with the same slider value. Hours 12–23 map to PM minus 12; for
            // example, 15:45 gives slider 3, PM, and 12:05 gives slider 0, PM.
            if (time.Hour < 12)
            {
                sliderHours.Value = time.Hour;
                SelectAM();
            }
            else
            {
                sliderHours.Value = time.Hour - 12;
                SelectPM();
            }

            sliderMinutes.Value = time.Minute;
            sliderHours.ValueChanged += sliderHours_ValueChanged;
            sliderMinutes.ValueChanged += sliderMinutes_ValueChanged;
        }

        #endregion Private Methods
    }
}
