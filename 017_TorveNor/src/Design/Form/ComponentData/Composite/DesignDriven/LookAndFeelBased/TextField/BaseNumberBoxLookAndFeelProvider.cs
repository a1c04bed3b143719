using Welnotec.Components;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Properties;
using TorveNor.Design.Flow.Mapping;
using System.Collections.Generic;
namespace TorveNor.Design.Form.ComponentData.Composite.DesignDriven.LookAndFeelBased.TextField
{
    /// <summary>
    /// This holds the number-box range, step and optional static value shared by derived number
    /// boxes.
    /// </summary>
    [Writable]
    [ClientOptionProvider]
    public class BaseNumberBoxLookAndFeelProvider : BaseTextFieldLookAndFeelProvider<object>
    {
        private const string CATEGORYNAME = "Look And Feel";

        #region Constructors
        public BaseNumberBoxLookAndFeelProvider() { }
        public BaseNumberBoxLookAndFeelProvider(string owningComponentId) : base(owningComponentId) { }
        #endregion

        /// <summary>
        /// This declares a new DefaultValue that hides the inherited one instead of overriding it.
        /// </summary>
        [ClientOption]
        [PropertyHidden]
        public object DefaultValue { get; set; }

        /// <summary>
        /// The Text to display.
        /// </summary>
        [PropertyHidden]
        public string Text { get; set; }

        #region Minimum

        private int minimum = 0;

        /// <summary>
        /// The minimum value that can be typed into the box or set through the linked properties. Also used to set the min for "Up/Down" arrows if exist.
        /// </summary>
        [ClientOption]
        [PropertyClassification(7, "Minimum", categoryNames: new string[] { PROPERTY_CATEGORY_LOOK_AND_FEEL })]
        [WritableValue]
        public virtual int Minimum
        {
            get { return minimum; }
            // Maximum is raised too because editing one bound can change how the other is shown or
            // checked. Minimum and Maximum are never compared here, so nothing stops Minimum from
            // exceeding Maximum.
            set { minimum = value; OnPropertyChanged("Minimum"); OnPropertyChanged("Maximum"); }
        }
        #endregion
        #region Maximum

        private int maximum = int.MaxValue;

        /// <summary>
        /// The maximum value that can be typed into the box or set through the linked properties. Also used to set the max for "Up/Down" arrows if exist.
        /// </summary>
        [ClientOption]
        [PropertyClassification(8, "Maximum", categoryNames: new string[] { PROPERTY_CATEGORY_LOOK_AND_FEEL })]
        [WritableValue]
        public virtual int Maximum
        {
            get { return maximum; }
            set { maximum = value; OnPropertyChanged("Maximum"); OnPropertyChanged("Minimum"); }
        }
        #endregion
        #region InitialValue

        private double initialValue;

        /// <summary>
        /// When set, the Number Box will always have this as the value on load. When not set the Number Box will have the value 0 if nothing is linked.
        /// </summary>
        [ClientOption]
        [WritableValue]
        [PropertyHidden]
        [PropertyClassification(8, "Initial Value", categoryNames: new string[] { PROPERTY_CATEGORY_LOOK_AND_FEEL })]
        public virtual double InitialValue
        {
            get { return initialValue; }
            // This value is hidden in the property grid but still sent to the client as an option.
            set { initialValue = value; OnPropertyChanged("InitialValue"); OnPropertyChanged("Maximum"); OnPropertyChanged("Minimum"); }
        }
        #endregion
        #region Increment

        private double increment = 1;

        /// <summary>
        /// Used for the increment/decrement arrows, used for how much to increase by or decrease by when pressed, must be greater than 0.
        /// </summary>
        [ClientOption]
        [WritableValue]
        [PropertyClassification(9, "Increment", categoryNames: new string[] { PROPERTY_CATEGORY_LOOK_AND_FEEL })]
        public virtual double Increment
        {
            get { return increment; }
            set { increment = value; base.OnPropertyChanged("Increment"); }
        }
        #endregion

        #region Implementation

        public override ValidationIssue[] GetValidationIssues()
        {
            List<ValidationIssue> result = new List<ValidationIssue>(base.GetValidationIssues() ?? new ValidationIssue[0]);
            // Zero or negative steps would make the up and down arrows do nothing or go the wrong
            // way, so this is fatal.
            if (Increment <= 0)
                result.Add(new ValidationIssue(Increment, "Value must be greater than 0", null, BreakLevel.Fatal, "Increment"));
            return result.ToArray();
        }
        #endregion

        #region Overrides BaseInputLookAndFeelProvider

        #region StaticInput

        private bool staticinput;

        [WritableValue]
        [ClientOption]
        [PropertyClassification(5, "Static Input", categoryNames: new string[] { PROPERTY_CATEGORY_LOOK_AND_FEEL })]
        public override bool StaticInput
        {
            get { return staticinput; }
            set { staticinput = value; OnPropertyChanged("StaticInput"); }
        }

        private double? numberValue;
        /// <summary>
        /// Binds to the client to present its state on first load
        /// </summary>
        [PropertyClassification(6, "Value", categoryNames: new string[] { PROPERTY_CATEGORY_LOOK_AND_FEEL })]
        [WritableValue]
        [ClientOption]
        [PropertyHiddenByValue("StaticInput", true)]
        public double? NumberValue
        {
            get
            {
                // Outside static input this always returns null, so the stored number is kept but
                // not exposed; it comes back if static input is turned on again.
                if (!StaticInput)
                    return null;

                return numberValue;
            }

            set
            {
                numberValue = value;
                OnPropertyChanged(nameof(NumberValue));
            }
        }

        #endregion
        #endregion
    }
}
