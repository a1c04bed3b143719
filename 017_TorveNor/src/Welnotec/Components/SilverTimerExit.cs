/*
 * Configures a form component that sends the form down one named outcome path after a set time,
 * optionally counted from user inactivity and optionally behind a confirmation dialog. The outcome
 * path name and the component name are one value: the OutcomePathName getter returns
 * ComponentName, and the setter writes both and reports renames through OnOutComePathChanged. The
 * confirmation text properties fall back to built-in defaults unless customization is switched on
 * and a non-empty text is stored. GetValidationIssues requires the dialog close time to be
 * strictly less than the exit time. IsTimerVisible derives from DisplayMode and controls whether
 * timer styling options are shown.
 */
using System;
using System.Collections.Generic;
using NorbeTix.UI.Core.FormDesignerModel;
using TorveNor;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Properties;
using NorbeTix.UI.Forms;
namespace Welnotec.Components
{
    /// <summary>
    /// Represents a control which forces the form to automatically take an outcome path, after specified amount of time has passed
    /// since a form has been loaded
    /// </summary>

    public class SilverTimerExit : ContentBase<object>, ISilverFormOutcomePathProvider, IValidationSource
    {
        /// <summary>
        /// These are returned by the text getters below when customization is off or nothing was
        /// entered; the getters never write them into the fields.
        /// </summary>
        private const string DEFAULT_CONFIRMATION_MESSAGE = "The form is about to close.";
        private const string DEFAULT_RESET_BUTTON_TEXT = "Reset";
        private const string DEFAULT_CLOSE_BUTTON_TEXT = "Close";

        /// <summary>
        /// Constructor
        /// </summary>
        public SilverTimerExit()
        {
            Initialize();
        }

        private void Initialize()
        {
            // Each instance gets a fresh GUID as its id. ComponentName starts as "TimerExit",
            // which is also what OutcomePathName reports until it is renamed.
            ComponentId = Guid.NewGuid().ToString();
            ComponentName = "TimerExit";
            RequestedWidth = 150;
            RequestedHeight = 40;
        }

        [ClientOption]
        [WritableValue]
        [PropertyClassification(4, "DisplayMode", new[] { "View" })]
        public AutoExitDisplayMode DisplayMode
        {
            get
            {
                // An unset field equals the enum default and is reported as Invisible, so a new
                // timer reads Invisible. Explicitly setting the default member also reads back as
                // Invisible.
                if (displayMode == default(AutoExitDisplayMode))
                {
                    return AutoExitDisplayMode.Invisible;
                }
                return displayMode;
            }
            set
            {
                displayMode = value;
                OnPropertyChanged("DisplayMode");
                // IsTimerVisible is computed from DisplayMode, so its listeners are notified here
                // too; TimerCssClass is hidden or shown by that value.
                OnPropertyChanged("IsTimerVisible");
            }
        }
        AutoExitDisplayMode displayMode;

        [ClientOption]
        [WritableValue]
        [PropertyClassification(2, "Exit After", new[] { "Timer Data" })]
        public TimeSpan Time
        {
            get { return time; }
            set
            {
                time = value;
                this.OnPropertyChanged("Time");
            }
        }
        TimeSpan time;

        [ClientOption]
        [WritableValue]
        [PropertyClassification(3, "Time Starts On User Inactivity", new[] { "Timer Data" })]
        public bool AfterInActive
        {
            get { return afterInactive; }
            set
            {
                afterInactive = value;
                OnPropertyChanged("AfterInActive");
            }
        }
        bool afterInactive;


        [ClientOption]
        [WritableValue]
        [OutcomePathNameValidation]
        [PropertyClassification(1, "Outcome Name", new[] { "Timer Data" })]
        public string OutcomePathName
        {
            // Returns ComponentName rather than outcomePathName, so the backing field only serves
            // change detection in the setter.
            get { return ComponentName; }
            set
            {
                // ComponentName is written before the comparison, so it changes even when
                // ChangeProperty reports no change.
                ComponentName = value;
                // The previous name is captured first because ChangeProperty receives the field by
                // ref and can overwrite it.
                var oldVal = outcomePathName;
                // The outcome-path change fires only when ChangeProperty returns true, passing the
                // old and new names. For example, renaming "A" to "B" reports ("A", "B").
                if (ChangeProperty(ref outcomePathName, value, new[] { "OutcomePathName" }))
                {
                    OnOutComePathChanged(oldVal, value);
                }
            }
        }
        private string outcomePathName;

        [ClientOption]
        [WritableValue]
        [PropertyClassification(4, "Needs Confirmation", new[] { "Timer Data" })]
        public bool NeedsConfirm
        {
            get { return needsConfirm; }
            set
            {
                needsConfirm = value;
                OnPropertyChanged("NeedsConfirm");
            }
        }
        private bool needsConfirm;

        [ClientOption]
        [WritableValue]
        [PropertyClassification(5, "Confirmation Dialog Close Time", new[] { "Timer Data" })]
        [PropertyHiddenByValue("NeedsConfirm", true, false)]
        public TimeSpan ConfirmDialogCloseTime
        {
            get { return confirmDialogCloseTime; }
            set
            {
                confirmDialogCloseTime = value;
                OnPropertyChanged("ConfirmDialogCloseTime");
            }
        }
        private TimeSpan confirmDialogCloseTime;

        [ClientOption]
        [WritableValue]
        [PropertyClassification(6, "Customize Confirmation Dialog", new[] { "Timer Data" })]
        [PropertyHiddenByValue("NeedsConfirm", true, false)]
        public bool CustomizeConfirmationDialog
        {
            get { return customizeConfirmationDialog; }
            set
            {
                customizeConfirmationDialog = value;
                OnPropertyChanged("CustomizeConfirmationDialog");
            }
        }
        private bool customizeConfirmationDialog;

        [ClientOption]
        [WritableValue]
        [PropertyClassification(7, "Confirmation Message", new[] {"Timer Data"})]
        [PropertyHiddenByValue("NeedsConfirm", false, true)]
        [PropertyHiddenByValue("CustomizeConfirmationDialog", true, false)]
        public string ConfirmationMessage
        {
            get
            {
                // The default is returned when customization is off or the stored text is null or
                // empty. For example, with CustomizeConfirmationDialog false, a stored "Leaving"
                // still reads back as "The form is about to close."
                if (!CustomizeConfirmationDialog || string.IsNullOrEmpty(confirmMessage))
                {
                    return DEFAULT_CONFIRMATION_MESSAGE;
                }
                return confirmMessage;
            }
            set
            {
                // Equal values return early without a notification. The comparison uses the raw
                // field, not the defaulted getter, so setting the default text explicitly stores
                // it.
                if (confirmMessage == value)
                {
                    return;
                }
                confirmMessage = value;
                OnPropertyChanged("ConfirmationMessage");
            }
        }
        private string confirmMessage;

        [ClientOption]
        [WritableValue]
        [PropertyClassification(8, "Close Form Button Text", new[] { "Timer Data" })]
        [PropertyHiddenByValue("NeedsConfirm", false, true)]
        [PropertyHiddenByValue("CustomizeConfirmationDialog", true, false)]
        public string CloseFormButtonText
        {
            get
            {
                // Same fallback rule as ConfirmationMessage, with "Close" as the default.
                if (!CustomizeConfirmationDialog || string.IsNullOrEmpty(closeFormButtonText))
                {
                    return DEFAULT_CLOSE_BUTTON_TEXT;
                }
                return closeFormButtonText;
            }
            set
            {
                if (closeFormButtonText == value)
                {
                    return;
                }
                closeFormButtonText = value;
                OnPropertyChanged("CloseFormButtonText");
            }
        }
        private string closeFormButtonText;

        [ClientOption]
        [WritableValue]
        [PropertyClassification(9, "Reset Timer Button Text", new[] { "Timer Data" })]
        [PropertyHiddenByValue("NeedsConfirm", false, true)]
        [PropertyHiddenByValue("CustomizeConfirmationDialog", true, false)]
        public string ResetButtonText
        {
            get
            {
                // Same fallback rule again: "Reset" unless customization is on and a non-empty
                // text is stored.
                if (!CustomizeConfirmationDialog || string.IsNullOrEmpty(resetButtonText))
                {
                    return DEFAULT_RESET_BUTTON_TEXT;
                }
                return resetButtonText;
            }
            set
            {
                if (resetButtonText == value)
                {
                    return;
                }
                resetButtonText = value;
                OnPropertyChanged("ResetButtonText");
            }
        }
        private string resetButtonText;

        public bool IsTimerVisible
        {
            get
            {
                // A new timer reports false here, because an unset DisplayMode reads as Invisible.
                return DisplayMode != AutoExitDisplayMode.Invisible;
            }
        }

        [ClientOption]
        [WritableValue]
        [PropertyClassification(-5, "Timer Css Class", new[] { "View", "Css Classes" })]
        [PropertyHiddenByValue("IsTimerVisible", true, false)]
        [SelectStringEditor("CssClassList", SelectStringEditorType.DropdownList, true)]
        public virtual string TimerCssClass
        {
            get { return timerCssClass; }
            set
            {
                timerCssClass = value;
                OnPropertyChanged("TimerCssClass");
            }
        }
        private string timerCssClass;

        [ClientOption]
        [WritableValue]
        [PropertyClassification(-5, "Abort Checkbox Css Class", new[] { "View", "Css Classes" })]
        [PropertyHiddenByValue("DisplayMode", AutoExitDisplayMode.Abortable, false)]
        [SelectStringEditor("CssClassList", SelectStringEditorType.DropdownList, true)]
        public virtual string AbortCheckboxHandleCssClass
        {
            get { return abortCheckboxHandleCssClass; }
            set
            {
                abortCheckboxHandleCssClass = value;
                OnPropertyChanged("AbortCheckboxHandleCssClass");
            }
        }
        private string abortCheckboxHandleCssClass;

        public string[] PossibleOutcomeNames
        {
            get
            {
                // A null or empty name yields an empty array, otherwise exactly one outcome. Since
                // the getter returns ComponentName, the array is empty only when the component
                // name has been cleared.
                if (string.IsNullOrEmpty(OutcomePathName))
                {
                    return new string[0];
                }
                return new string[] { OutcomePathName };
            }
        }

        [PropertyHidden]
        public override bool ShowKeyTriggers
        {
            // Fixed at false and hidden, so key triggers cannot be shown for this component.
            get { return false; }
        }

        public override ValidationIssue[] GetValidationIssues()
        {
            // Base issues are copied into a list so that the timer-specific checks can append to
            // it.
            var validationIssues = new List<ValidationIssue>(base.GetValidationIssues());
            // This check applies only when confirmation is needed. For example, Time 00:00:30 with
            // close time 00:00:30 fails, while close time 00:00:20 passes. Without NeedsConfirm,
            // any pair of times is accepted.
            if (NeedsConfirm && ConfirmDialogCloseTime >= Time)
            {
                validationIssues.Add(new ValidationIssue(ConfirmDialogCloseTime, "Confirmation Dialog Close Time cannot be greater than or equal to Exit After Time", null, BreakLevel.Fatal, "ConfirmDialogCloseTime"));
            }
            // The same condition seen from Time's side, so each of the two properties receives its
            // own fatal issue referencing its own name.
            if (NeedsConfirm && Time <= ConfirmDialogCloseTime)
            {
                validationIssues.Add(new ValidationIssue(Time, "Exit After Time cannot be less than or equal to Confirmation Dialog Close Time", null, BreakLevel.Fatal, "Time"));
            }
            return validationIssues.ToArray();
        }

    }
}
