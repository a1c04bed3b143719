/*
 * Leaves the form through a named outcome once the configured time span has passed, optionally
 * counted from user inactivity. The timer settings are sent to the client as options. The outcome
 * name is stored as the component name and is the only entry in PossibleOutcomeNames.
 * IsTimerVisible derives from DisplayMode and controls whether the timer CSS class is shown in the
 * designer.
 */
using System;
using NorbeTix.UI.Core;
using NorbeTix.UI.Core.FormDesignerModel;
using NorbeTix.UI.Forms;
using NorbeTix.UI.Utilities;
using TorveNor;
using TorveNor.Design;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Properties;
using TorveNor.Design.Properties.Attributes;

namespace Welnotec.Components {
    /// <summary>
    /// This is a timer that will navigate away from the form after the specified length of time.
    /// </summary>
    public class SilverTimerExit : ContentBase<Object>, ISilverFormOutcomePathProvider
    {

        #region Timer Data
        [ClientOption]
        [WritableValue]
        [PropertyClassification(4, "DisplayMode", "View")]
        public AutoExitDisplayMode DisplayMode
        {
            set
            {
                this.displayMode = value;
                this.OnPropertyChanged("DisplayMode");
            }
            get
            {
                // A stored None is reported as Both, so readers of DisplayMode never see None.
                if (this.displayMode == AutoExitDisplayMode.None)
                    return AutoExitDisplayMode.Both;
                return this.displayMode;
            }
        }
        private AutoExitDisplayMode displayMode;

        [ClientOption]
        [WritableValue]
        [PropertyClassification(2, "Exit After", "Timer Data")]
        public TimeSpan Time
        {
            set
            {
                this.time = value;
                // This goes through base.OnPropertyChanged, while the other setters call it on
                // this. Both reach the same notification unless a derived override exists.
                base.OnPropertyChanged("Time");
            }
            get
            {
                return this.time;
            }
        }
        private TimeSpan time;

        [ClientOption]
        [WritableValue]
        [PropertyClassification(3, "Time Starts On User Inactivity", "Timer Data")]
        public bool AfterInActive
        {
            set
            {
                this.afterInactive = value;
                this.OnPropertyChanged("AfterInActive");
            }
            get { return this.afterInactive; }
        }
        private Boolean afterInactive;

        [ClientOption]
        [WritableValue]
        [OutcomePathNameValidation]
        [PropertyClassification(1, "Outcome Name", "Timer Data")]
        public String OutcomePathName
        {
            set
            {
                // The outcome name has no field of its own. Setting it renames the component, and
                // renaming the component changes the outcome.
                ComponentName = value;
            }
            get { return ComponentName; }
        }

        public Boolean IsTimerVisible
        {
            // True for every mode except Both. Because None reads as Both, an unset mode also
            // gives false.
            get { return !(DisplayMode == AutoExitDisplayMode.Both); }
        }

        [WritableValue]
        [PropertyClassification(-5, "Timer Css Class","View","Css Classes")]
        [PropertyHiddenByValue("IsTimerVisible",false,true)]
        [SelectStringEditor("CssClassList")]
        public string TimerCssClass
        {
            set
            {
                this.timerCssClass = value;
                this.OnPropertyChanged("TimerCssClass");
            }
            get { return this.timerCssClass; }
        }
        private string timerCssClass;

        [WritableValue]
        [PropertyClassification(-5, "Abort Checkbox Css Class", "View", "Css Classes")]
        [PropertyHiddenByValue("DisplayMode", AutoExitDisplayMode.Timer, false)]
        [SelectStringEditor("CssClassList")]
        public string AbortCheckboxHandleCssClass
        {
            set
            {
                // In the designer, this class's visibility depends on DisplayMode through the
                // attribute above. The setter itself stores any value.
                this.abortCheckboxHandleCssClass = value;
                this.OnPropertyChanged("AbortCheckboxHandleCssClass");
            }
            get { return this.abortCheckboxHandleCssClass; }
        }
        private string abortCheckboxHandleCssClass;

        #endregion
        #region Outcomes

        public string[] PossibleOutcomeNames
        {

            get
            {
                // A null or empty outcome name gives no outcomes. A name such as "Timeout" gives
                // exactly ["Timeout"].
                if (String.IsNullOrEmpty(this.OutcomePathName))
                    return new String[] { };
                else
                    return new String[] { this.OutcomePathName };
            }
        }

        #endregion
        #region Key Triggers and Rules

        [PropertyHidden]
        public override bool ShowKeyTriggers
        {
            get
            {
                // Key triggers are always off for this component, and the hidden attribute keeps
                // the property out of the editor.
                return false;
            }
        }

        #endregion
    }
}
