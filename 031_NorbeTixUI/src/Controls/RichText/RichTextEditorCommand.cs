/*
 * Wraps a formatting action on a C1RichTextBox as an ICommand. Setting the RichTextBox or Action
 * raises CanExecuteChanged, and the command can execute only when both are set. Execute runs the
 * action inside a document history group, then calls UpdateAction if one is set.
 */
namespace NorbeTix.UI.Controls.RichText
{
    using System;
    using System.Windows.Input;

    using C1.Silverlight.RichTextBox;
    using C1.Silverlight.RichTextBox.Documents;

    public class RichTextEditorCommand : ICommand
    {
        private Action<C1TextRange> action;
        private C1RichTextBox richTextBox;

        public RichTextEditorCommand()
        {
        }

        public C1RichTextBox RichTextBox
        {
            get 
            { 
                return richTextBox; 
            }
            set
            {
                richTextBox = value;
                OnCanExecuteChanged();
            }
        }

        public Action<C1TextRange> Action
        {
            get 
            { 
                return action; 
            }
            set
            {
                action = value;
                OnCanExecuteChanged();
            }
        }
        public System.Action UpdateAction { get; set; }

        public bool TrimRuns { get; set; }

        public bool IsChangingSelection { get; set; }

        /// <summary>
        /// The parameter is ignored, and only the two settable members decide the result.
        /// </summary>
        public bool CanExecute(object parameter)
        {
            return action != null && RichTextBox != null;
        }

        public event EventHandler CanExecuteChanged;

        /// <summary>
        /// The parameter is ignored. Callers must make sure CanExecute is true, because neither the
        /// action nor the box is null-checked here.
        /// </summary>
        public void Execute(object parameter)
        {
            // Every change made by the action is recorded inside one DocumentHistoryGroup, which
            // is disposed before UpdateAction runs.
            using (var updates = new C1.Silverlight.RichTextBox.Documents.DocumentHistoryGroup(RichTextBox.DocumentHistory))
            {
                // In selection mode the action receives the whole selection once, and focus is not
                // restored.
                if (IsChangingSelection)
                {
                    action(RichTextBox.Selection);
                }
                else
                {
                    if (TrimRuns)
                    {
                        // The selection is trimmed and then assigned back to the box so that the
                        // trimmed range becomes the live selection before its edit ranges are
                        // read.
                        var trimmedSelection = RichTextBox.Selection;
                        trimmedSelection.TrimRuns();
                        RichTextBox.Selection = trimmedSelection;
                    }

                    // The action runs once per edit range, so a selection made of several ranges
                    // is handled piece by piece.
                    foreach (C1TextRange editRange in RichTextBox.Selection.EditRanges)
                    {
                        action(editRange);
                    }

                    RichTextBox.Focus();
                }
            }
            if (UpdateAction != null)
                UpdateAction();
        }

        private void OnCanExecuteChanged()
        {
            if (CanExecuteChanged != null)
                CanExecuteChanged(this, EventArgs.Empty);
        }
    }
}
