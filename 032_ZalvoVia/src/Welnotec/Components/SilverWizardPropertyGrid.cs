/*
 * Extends SilverPropertyGrid with wizard settings: whether the previous button appears on the
 * first screen, and which next and previous buttons the wizard uses. Read loads the button names
 * from storage after the base data, and these names are exposed to the client. The button objects
 * themselves are held in separate fields. Their setters raise NextButtonSet or PreviousButtonSet
 * so listeners learn of a newly assigned button.
 */
using System;
using NorbeTix.UI.Core.FormDesignerModel;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Properties;
using NorbeTix.UI.Utilities;
using TorveNor.Design.Form;
using TorveNor.Design.Flow.Mapping;
using NorbeTix.UI.Forms;
using TorveNor.Design.ConfigurationStorage;

namespace Welnotec.Components
{
    public class SilverWizardPropertyGrid : SilverPropertyGrid
    {

        [ClientOption()]
        [WritableValue]
        [PropertyClassification(3, "Previous Button Visible On First Screen", new string[] { "Input Data" })]
        public bool PreviousButtonOnFirstScreen
        {
            get
            {
                return previousButtonOnFirstScreen;
            }
            set
            {
                previousButtonOnFirstScreen = value;
                OnPropertyChanged("PreviousButtonOnFirstScreen");
            }
        }

        bool previousButtonOnFirstScreen;

        string nextButton;
        string previousButton;

        /// <summary>
        /// Runs base.Read first so the grid's own values are loaded before the wizard button names.
        /// </summary>
        public override void Read(ReadStream stream)
        {
            base.Read(stream);
            // The next button name is read only when the key exists; otherwise the field keeps its
            // current value.
            if(stream.ContainsValue("NextButton"))
            {
                wizardNextButtonName = stream.GetValue<string>("NextButton");
            }
            wizardPreviousButtonName = stream.GetValue<string>("PreviousButton");
        }

        string wizardNextButtonName;
        string wizardPreviousButtonName;

        [ClientOption()]
        [PropertyHidden]
        public string WizardNextButtonName
        {
            get { return wizardNextButtonName; }
            set { wizardNextButtonName = value; }
        }
        [ClientOption()]
        [PropertyHidden]
        public string WizardPreviousButtonName
        {
            get { return wizardPreviousButtonName; }
            set { wizardPreviousButtonName = value; }
        }

        SilverWizardNextButton wizardNextButton;
        SilverWizardPreviousButton wizardPreviousButton;
        /// <summary>
        /// Raised from the button setters with the newly assigned button; setting null raises
        /// nothing.
        /// </summary>
        public event Action<SilverWizardNextButton> NextButtonSet;
        public event Action<SilverWizardPreviousButton> PreviousButtonSet;

        [WritableValue]
        [PropertyHidden]
        public SilverWizardNextButton WizardNextButton
        {
            get { return wizardNextButton; }
            set
            {
                wizardNextButton = value;
                // Fires only for a non-null button that has subscribers; clearing the button still
                // raises the property notification below.
                if (wizardNextButton != null && NextButtonSet != null)
                {
                    NextButtonSet(wizardNextButton);
                }
                OnPropertyChanged("NextButton");
            }
        }

        [WritableValue]
        [PropertyHidden]
        public SilverWizardPreviousButton WizardPreviousButton
        {
            get { return wizardPreviousButton; }
            set
            {
                wizardPreviousButton = value;
                // Same rule as the next button: the event fires only for a non-null value with
                // subscribers.
                if (wizardPreviousButton != null && PreviousButtonSet != null)
                {
                    PreviousButtonSet(wizardPreviousButton);
                }
                OnPropertyChanged("WizardPreviousButton");
            }
        }
    }
}
