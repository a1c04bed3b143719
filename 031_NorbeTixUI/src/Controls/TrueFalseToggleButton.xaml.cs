/*
 * A user control that flips a boolean IsTrue on each click, plays a transition visual state on the
 * ToggleButton element, and then raises Clicked. IsTrue starts true, set in the constructor.
 * TrueText and FalseText are plain string properties with no default set here.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace NorbeTix.UI.Controls
{
    public partial class TrueFalseToggleButton : UserControl
    {
        private const string TRUE_TEXT_DEFAULT_VAL = "TRUE";
        private const string FALSE_TEXT_DEFAULT_VAL = "FALSE";

        /// <summary>
        /// Registered as attached with no metadata, so its default is false until the constructor
        /// sets it to true.
        /// </summary>
        public static DependencyProperty IsTrueProperty =
        DependencyProperty.RegisterAttached("IsTrue", typeof(bool), typeof(TrueFalseToggleButton),null);
        public static DependencyProperty TrueTextProperty =
        DependencyProperty.RegisterAttached("TrueText", typeof(string), typeof(TrueFalseToggleButton),null);
        public static DependencyProperty FalseTextProperty =
        DependencyProperty.RegisterAttached("FalseText", typeof(string), typeof(TrueFalseToggleButton),null);

        public string TrueText
        {
            get
            {
                return (string)GetValue(TrueTextProperty);
            }
            set
            {
                SetValue(TrueTextProperty, value);
            }
        }

        public string FalseText
        {
            get
            {
                return (string)GetValue(FalseTextProperty);
            }
            set
            {
                SetValue(FalseTextProperty, value);
            }
        }

        public bool IsTrue
        {
            get
            {
                return (bool)GetValue(IsTrueProperty);
            }
            set
            {
                SetValue(IsTrueProperty, value);
            }
        }

        public TrueFalseToggleButton()
        {
            InitializeComponent();
            // Set after InitializeComponent. No visual state is applied here, so the XAML's
            // initial appearance must match the true state.
            this.IsTrue = true;
        }

        public event EventHandler Clicked;

        private void BtnTrue_Click(object sender, RoutedEventArgs e)
        {
            if (this.IsTrue)
            {
                // The state is chosen from the value before the flip. A true value plays
                // TrueToFalse, and a false value plays FalseToTrue.
                VisualStateManager.GoToState(ToggleButton, "TrueToFalse", true);
                this.IsTrue = false;
            }
            else
            {
                VisualStateManager.GoToState(ToggleButton, "FalseToTrue", true);
                this.IsTrue = true;
            }
            
            // Raised after IsTrue is updated, so handlers read the new value.
            if (Clicked != null)
                Clicked(this, EventArgs.Empty);
        }
    }
}
