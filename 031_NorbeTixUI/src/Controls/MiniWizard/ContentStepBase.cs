using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.ComponentModel;

namespace NorbeTix.UI.Controls.MiniWizard
{
    /// <summary>
    /// Base class for MiniWizardStep supporting INotifyPropertyChanged and
    /// automatically setting up button styling and arrangement.
    /// </summary>
    public abstract class ContentStepBase : ContentControl, IMiniWizardStep, INotifyPropertyChanged
    {
        /// <summary>Recognized "button name" for the cases where the active step moves forward to the next step.</summary>
        public const string NextButtonName = "Next";
        /// <summary>Recognized "button name" for the cases where the active step allows the wizard to switch to advanced mode, thereby removing the current step itself from the wizard.</summary>
        public const string AdvancedButtonName = "Advanced";
        /// <summary>Recognized "button name" for the cases where the active step completes the wizard.</summary>
        public const string FinishButtonName = "Finish";

        /// <summary>
        /// Null until HasNextStep or HasAdvancedButton changes, so a step that never sets either
        /// reports no buttons and the panel falls back to a single "Submit" button.
        /// </summary>
        string[] nextStepButtons = null;
        bool isValid = false;
        bool hasAdvancedButton = false;
        bool hasNextStep = false;

        /// <summary>
        /// Creates a new ContentStepBase instance.
        /// </summary>
        public ContentStepBase()
        {
            HorizontalAlignment = HorizontalAlignment.Stretch;
            VerticalAlignment = VerticalAlignment.Stretch;
            HorizontalContentAlignment = HorizontalAlignment.Stretch;
            VerticalContentAlignment = VerticalAlignment.Stretch;
        }

        /// <summary>
        /// True if the step has next step.
        /// </summary>
        public bool HasNextStep
        {
            get { return hasNextStep; }
            set
            {
                // The button list is rebuilt after every set, even when ChangeProperty skipped an
                // unchanged value; the rebuild is harmless because an equal array reference is
                // never produced.
                ChangeProperty(ref hasNextStep, value, "HasNextStep");
                UpdateNextButtons();
            }
        }

        /// <summary>
        /// True if the step has advanced button.
        /// </summary>
        public bool HasAdvancedButton
        {
            get { return hasAdvancedButton; }
            set
            {
                ChangeProperty(ref hasAdvancedButton, value, "HasAdvancedButton");
                UpdateNextButtons();
            }
        }

        /// <summary>
        /// Advanced always comes first, then exactly one of Finish or Next. For example, advanced
        /// plus a next step gives { "Advanced", "Next" }, and no flags gives { "Finish" }.
        /// </summary>
        private void UpdateNextButtons()
        {
            List<string> buttons = new List<string>();
            if (hasAdvancedButton) buttons.Add(AdvancedButtonName);
            if (!hasNextStep) buttons.Add(FinishButtonName);
            else buttons.Add(NextButtonName);
            // A new array is assigned each time, so object.Equals sees a different reference and
            // PropertyChanged always fires, which makes the panel rebuild its buttons.
            NextStepButtons = buttons.ToArray();
        }

        /// <inheritdoc />
        public string[] NextStepButtons
        {
            get { return nextStepButtons; }
            set { ChangeProperty(ref nextStepButtons, value, "NextStepButtons"); }
        }

        /// <inheritdoc />
        public bool IsValid
        {
            get { return isValid; }
            set { ChangeProperty(ref isValid, value, "IsValid"); }
        }

        /// <inheritdoc />
        public virtual void Cancel()
        {
            // Nothing to do by default.
            // Derived classes can override to reverse any pending changes.
        }

        #region IMiniWizardStep Members
        event Action<IMiniWizardStep> moveNext;
        /// <inheritdoc />
        public event Action<IMiniWizardStep> MoveNext
        {
            add { moveNext += value; }
            remove { moveNext -= value; }
        }

        event Action completed;
        /// <inheritdoc />
        public event Action Completed
        {
            add { completed += value; }
            remove { completed -= value; }
        }

        /// <inheritdoc />
        public abstract void Submit(string button);

        /// <inheritdoc />
        public virtual UIElement CreateUI()
        {
            // An element can have only one visual parent, so reusing the same step UI would fail
            // unless it is first detached from whatever hosts it now.
            if (Parent != null)
            {
                // Need to remove the current instance of the UI from its existing parent
                if (Parent is ContentControl)
                    (Parent as ContentControl).Content = null;
                else if (Parent is Panel)
                    (Parent as Panel).Children.Remove(this);
            }
            // Runs on every CreateUI call, so a step shown again starts from its default state
            // rather than its last edits.
            Reset();
            return this;
        }

        /// <summary>Called when the UI is being created. It should reset the UI to its default state.</summary>
        protected virtual void Reset()
        {
        }
        #endregion

        /// <summary>
        /// Invokes the <see cref="MoveNext"/> event handler.
        /// </summary>
        protected virtual void InvokeMoveNext(IMiniWizardStep nextStep)
        {
            if (moveNext != null) moveNext(nextStep);
        }

        /// <summary>
        /// Invokes the <see cref="Completed"/> event handler.
        /// </summary>
        protected virtual void InvokeCompleted(string button)
        {
            // The button name is not passed on; Completed handlers cannot tell which button
            // finished the wizard.
            if (completed != null) completed();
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
        protected void ChangeProperty<T>(ref T property, T value, string propertyName)
        {
            // object.Equals compares arrays by reference, so an equal but new array still counts
            // as a change.
            if (object.Equals(property, value)) return;
            property = value;
            if (propertyChanged!=null) propertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }
        #endregion
    }
}
