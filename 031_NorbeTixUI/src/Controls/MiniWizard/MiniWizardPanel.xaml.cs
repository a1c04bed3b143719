/*
 * Shows one wizard step at a time inside its MiniWizardLayer and builds that step's action buttons
 * in the templated bottom toolbar. The constructor shows the first step. When the current step
 * raises MoveNext, that step is pushed onto previousSteps, its handlers are detached and the new
 * step is initialized in its place. The buttons are rebuilt from the step's NextStepButtons
 * whenever the template is applied or the step raises PropertyChanged. A clicked button calls
 * Submit with its text. Cancel calls the step's Cancel and closes the layer. Completed closes the
 * layer and raises Closed.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Collections.Generic;
using System.Linq;
using NorbeTix.UI.Themes;

namespace NorbeTix.UI.Controls.MiniWizard
{
    /// <summary>Wizzard whose current step occupies all of its UI</summary>
    public partial class MiniWizardPanel : ContentControl, IMiniWizardPanel, INotifyPropertyChanged
    {
        private IMiniWizardStep firstStep;
        private MiniWizardLayer layer;

        event EventHandler closed;
        /// <summary>Occurs when the wizard is closed.</summary>
        public event EventHandler Closed
        {
            add { closed += value; }
            remove { closed -= value; }
        }

        bool showTopArrow = false;
        bool showBottomArrow = false;
        StackPanel bottomToolbar = null;
        ButtonBase btnCancel = null;
        /// <summary>
        /// Holds the steps left behind by MoveNext, newest on top. It is created on the first move.
        /// </summary>
        Stack<IMiniWizardStep> previousSteps = null;
        IMiniWizardStep currentStep = null;

        /// <summary>
        /// Creates a new MiniWizardPanel instance.
        /// </summary>
        /// <param name="firstStep">The first step.</param>
        /// <param name="layer">The background layer that contains this panel.</param>
        public MiniWizardPanel(IMiniWizardStep firstStep, MiniWizardLayer layer)
        {
            this.firstStep = firstStep;
            this.layer = layer;
            InitializeComponent();
            currentStep = this.firstStep;
            // At construction the template is usually not applied yet, so SetupButtons finds no
            // toolbar and returns; OnApplyTemplate builds the buttons later.
            InitializeStep();
        }

        private void InitializeStep()
        {
            // For a ContentStepBase, CreateUI detaches the control from any previous parent, calls
            // Reset and returns the step itself as the content.
            Content = currentStep == null ? null : currentStep.CreateUI();
            // Listening here lets later changes to IsValid or NextStepButtons rebuild the buttons.
            if (currentStep != null && currentStep is INotifyPropertyChanged)
            {
                (currentStep as INotifyPropertyChanged).PropertyChanged += OnCurrentStepPropertyChanged;
            }
            SetupButtons();
            if (currentStep != null)
            {
                currentStep.MoveNext += OnCurrentStepMoveNext;
                currentStep.Completed += OnCurrentStepCompleted;
            }
        }

        private void OnCurrentStepCompleted()
        {
            // This is the only place Closed is raised; the cancel path closes the layer without
            // it.
            layer.Close();
            if (closed != null) closed(this, EventArgs.Empty);
        }

        private void OnCurrentStepMoveNext(IMiniWizardStep step)
        {
            if (previousSteps == null) previousSteps = new Stack<IMiniWizardStep>();
            if (currentStep != null)
            {
                previousSteps.Push(currentStep);
                // Detaching from the old step keeps its later events from rebuilding buttons or
                // moving the wizard again. A null step leaves empty content and no buttons.
                if (currentStep is INotifyPropertyChanged) (currentStep as INotifyPropertyChanged).PropertyChanged -= OnCurrentStepPropertyChanged;
                currentStep.MoveNext -= OnCurrentStepMoveNext;
                currentStep.Completed -= OnCurrentStepCompleted;
            }
            currentStep = step;
            InitializeStep();
        }

        private void OnCurrentStepPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Any property change rebuilds every button. For example, IsValid turning true
            // recreates the buttons enabled.
            SetupButtons();
        }

        /// <inheritdoc />
        public bool ShowTopArrow
        {
            get { return showTopArrow; }
            set { ChangePropertyValue(ref showTopArrow, value, "ShowTopArrow"); }
        }

        /// <inheritdoc />
        public bool ShowBottomArrow
        {
            get { return showBottomArrow; }
            set { ChangePropertyValue(ref showBottomArrow, value, "ShowBottomArrow"); }
        }

        /// <inheritdoc />
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            StackPanel bt = GetTemplateChild("bottomToolbar") as StackPanel;
            // When the toolbar part changes, the old toolbar's buttons are cleared and unhooked
            // before the reference is replaced.
            if (bt != bottomToolbar)
            {
                ClearButtons();
                bottomToolbar = bt;
            }

            ButtonBase btnCnl = GetTemplateChild("btnCancel") as ButtonBase;
            if (btnCnl != btnCancel)
            {
                // The handler moves from the old cancel button to the new one, so one click
                // cancels only once.
                if (btnCancel != null) btnCancel.Click -= OnCancelButtonClick;
                btnCancel = btnCnl;
                if (btnCancel != null)
                {
                    btnCancel.Click += OnCancelButtonClick;
                    btnCancel.Visibility = Visibility.Visible;
                }
            }

            SetupButtons();
        }

        private void ClearButtons()
        {
            if (bottomToolbar == null) return;

            // Only Button children get the click handler removed; Clear then drops every child.
            foreach (var button in bottomToolbar.Children.OfType<Button>())
            {
                button.Click -= OnNextButtonClick;
            }
            bottomToolbar.Children.Clear();
        }

        private void SetupButtons()
        {
            ClearButtons();

            if (bottomToolbar == null || currentStep == null) return;

            // A null or empty list yields a single "Submit" button. A ContentStepBase with
            // HasAdvancedButton true and HasNextStep false yields "Advanced" then "Finish".
            string[] backButtons = currentStep.NextStepButtons ?? new string[0];
            if (backButtons.Length == 0) backButtons = new[] { "Submit" };

            if (btnCancel != null) btnCancel.Margin = new Thickness(5, 0, 5, 0);
            foreach (string backText in backButtons)
            {
                Button btn = new Button();
                ThemeManager.SetStyleKey(btn, "Button2_OnDark");
                // The tag carries the text that OnNextButtonClick passes to Submit.
                btn.Tag = backText;
                btn.Content = backText;
                btn.Height = 20;
                btn.Margin = new Thickness(5, 0, 5, 0);
                btn.ClickMode = ClickMode.Release;
                btn.Click += OnNextButtonClick;
                // The enabled state is fixed when the button is built; a later IsValid change
                // takes effect through the rebuild in OnCurrentStepPropertyChanged.
                btn.IsEnabled = currentStep.IsValid;
                bottomToolbar.Children.Add(btn);
            }
        }

        private void OnNextButtonClick(object sender, RoutedEventArgs args)
        {
            Button btn = sender as Button;
            if (btn != null && currentStep != null) currentStep.Submit(btn.Tag as string);
        }

        private void OnCancelButtonClick(object sender, RoutedEventArgs args)
        {
            // The step's Cancel runs before the layer closes, so it can undo pending changes
            // first.
            if (currentStep != null) currentStep.Cancel();
            layer.Close();
        }

        #region INotifyPropertyChanged Members
        event PropertyChangedEventHandler propertyChanged;
        /// <inheritdoc />
        public event PropertyChangedEventHandler PropertyChanged
        {
            add { propertyChanged += value; }
            remove { propertyChanged -= value; }
        }

        /// <summary>
        /// Changes a property and triggers the PropertyChanged event only if the property value is different.
        /// </summary>
        /// <typeparam name="T">The type of the value that is being changed.</typeparam>
        /// <param name="property">The actual member that is being changed.</param>
        /// <param name="value">The new value to apply.</param>
        /// <param name="propertyName">The name of the property being changed.</param>
        private void ChangePropertyValue<T>(ref T property, T value, string propertyName)
        {
            // Equal values return early, so setting the same arrow flag raises no event.
            if (object.Equals(property, value)) return;
            property = value;
            if (propertyChanged != null) propertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }
        #endregion
    }
}
