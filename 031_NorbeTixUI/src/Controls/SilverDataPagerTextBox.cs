/*
 * A page-number text box for a pager. It shows the zero-based PageIndex as a one-based number.
 * When the user presses Enter or leaves the box, it parses the typed number back to a zero-based
 * index and hands it to Command. Command's CanExecute drives IsEnabled and is checked again
 * whenever the command, its CanExecuteChanged event or PageIndex changes. A PageIndex that the
 * command refuses is rolled back.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;


namespace NorbeTix.UI.Controls
{
    public class SilverDataPagerTextBox : TextBox
    {
        public static readonly DependencyProperty PageIndexProperty =
            DependencyProperty.Register("PageIndex", typeof(int), typeof(SilverDataPagerTextBox), new PropertyMetadata(-1, PageIndexChanged));

        /// <summary>
        /// Rejects a new index that the command cannot run by putting the old value back through
        /// SetValueNoCallback. It then recomputes IsEnabled for the index actually kept and redraws
        /// the text, so PageIndex 0 shows "1".
        /// </summary>
        private static void PageIndexChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            SilverDataPagerTextBox me = o as SilverDataPagerTextBox;
            if (me.AreHandlersSuspended()) return;
            int newPageIndex = (int)e.NewValue;
            if (!me.CanExecuteApply(newPageIndex))
            {
                me.SetValueNoCallback(e.Property, e.OldValue);
            }
            me.CanExecuteApply(me.PageIndex);
            me.Text = (me.PageIndex + 1).ToString();
        }

        public int PageIndex
        {
            get { return (int)GetValue(PageIndexProperty); }
            set { SetValue(PageIndexProperty, value); }
        }

        public static readonly DependencyProperty CommandProperty =
            DependencyProperty.Register("Command", typeof(ICommand), typeof(SilverDataPagerTextBox), new PropertyMetadata(OnCommandChanged));

        private static void OnCommandChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            SilverDataPagerTextBox me = d as SilverDataPagerTextBox;
            if (me != null)
            {
                me.ChangeCommand(e.OldValue as ICommand, e.NewValue as ICommand);
            }
        }

        public ICommand Command
        {
            get { return (ICommand)GetValue(CommandProperty); }
            set { SetValue(CommandProperty, value); }
        }

        protected override void OnKeyDown(KeyEventArgs e)
        {
            base.OnKeyDown(e);
            if (e.Key == Key.Enter)
            {
                RaiseCommand();
            }
        }

        protected override void OnLostFocus(RoutedEventArgs e)
        {
            base.OnLostFocus(e);
            RaiseCommand();
        }

        /// <summary>
        /// Tries the typed page, then always rewrites the text from PageIndex. A refused or
        /// unparsable entry therefore reverts to the current page, while an accepted one shows
        /// whatever PageIndex the command leaves behind.
        /// </summary>
        private void RaiseCommand()
        {
            var pageIndex = ConvertTextToParameter();
            if (this.Command != null && this.Command.CanExecute(pageIndex))
            {
                this.Command.Execute(pageIndex);
            }
            this.Text = (PageIndex + 1).ToString();
        }

        private void CanExecuteChanged(object sender, EventArgs e)
        {
            this.CanExecuteApply();
        }

        /// <summary>
        /// Moves the CanExecuteChanged subscription from the old command to the new one, so only
        /// the current command toggles IsEnabled; a null command disables the box.
        /// </summary>
        private void ChangeCommand(ICommand oldCommand, ICommand newCommand)
        {
            if (oldCommand != null)
            {
                oldCommand.CanExecuteChanged -= CanExecuteChanged;
            }
            if (newCommand != null)
            {
                newCommand.CanExecuteChanged += CanExecuteChanged;
            }
            this.CanExecuteApply();
        }

        private void CanExecuteApply()
        {
            this.IsEnabled = this.Command != null ? this.Command.CanExecute(this.ConvertTextToParameter()) : false;
        }

        private bool CanExecuteApply(int newValue)
        {
            this.IsEnabled = this.Command != null ? this.Command.CanExecute(newValue) : false;
            return this.IsEnabled;
        }

        /// <summary>
        /// Turns one-based text into a zero-based index, so "5" gives 4. Text that is not an
        /// integer, such as "abc" or an empty box, falls back to the current PageIndex.
        /// </summary>
        private int ConvertTextToParameter()
        {
            int newPageIndex;
            var success = int.TryParse(this.Text, System.Globalization.NumberStyles.Integer, System.Globalization.CultureInfo.InvariantCulture, out newPageIndex);
            if (success) {
                return newPageIndex - 1;
            }
            return this.PageIndex;
        }
    }
}
