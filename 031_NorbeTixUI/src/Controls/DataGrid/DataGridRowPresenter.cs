/*
 * A content control that sets its Foreground from one of three brushes according to row state.
 * Changes to IsSelected, IsMouseOver or the DataContext all lead to UpdateForeground, so the brush
 * is recomputed whenever a flag or the bound item changes. Hover takes priority over selection,
 * and selection takes priority over the normal brush.
 */
using System.Windows;
using System.Windows.Controls.Primitives;
using System.Windows.Media;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;

namespace NorbeTix.UI.Controls.DataGrid
{
    public class DataGridRowPresenter : ContentControl
    {
        /// <summary>
        /// Used when neither the hover brush nor the selected brush applies. The brush properties
        /// have no change callback, so changing a brush does not refresh Foreground until a flag or
        /// the DataContext changes.
        /// </summary>
        public static readonly DependencyProperty NormalForegroundProperty =
            DependencyProperty.Register("NormalForeground", typeof(Brush), typeof(DataGridRowPresenter), null);

        public Brush NormalForeground
        {
            get { return (Brush)GetValue(NormalForegroundProperty); }
            set { SetValue(NormalForegroundProperty, value); }
        }

        public static readonly DependencyProperty SelectedForegroundProperty =
            DependencyProperty.Register("SelectedForeground", typeof(Brush), typeof(DataGridRowPresenter), null);

        public Brush SelectedForeground
        {
            get { return (Brush)GetValue(SelectedForegroundProperty); }
            set { SetValue(SelectedForegroundProperty, value); }
        }

        public static readonly DependencyProperty MouseOverForegroundProperty =
            DependencyProperty.Register("MouseOverForeground", typeof (Brush), typeof (DataGridRowPresenter), null);

        public Brush MouseOverForeground
        {
            get { return (Brush)GetValue(MouseOverForegroundProperty); }
            set { SetValue(MouseOverForegroundProperty, value); }
        }

        #region IsSelected propery
        /// <summary>
        /// Registered with a change callback, so toggling selection recomputes Foreground at once.
        /// </summary>
        public static readonly DependencyProperty IsSelectedProperty =
            DependencyProperty.Register("IsSelected",
                                       typeof(bool),
                                       typeof(DataGridRowPresenter),
                                       new PropertyMetadata(false, OnIsSelectedPropertyChanged));

        /// <summary>
        /// The cast guards against the callback being invoked for an object of another type, in
        /// which case nothing happens.
        /// </summary>
        private static void OnIsSelectedPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            DataGridRowPresenter row = d as DataGridRowPresenter;
            if (row != null)
            {
                row.UpdateForeground();
            }
        }

        public bool IsSelected
        {
            get { return (bool)GetValue(IsSelectedProperty); }
            set { SetValue(IsSelectedProperty, value); }
        }
        #endregion

        #region IsMouseOver
        /// <summary>
        /// Set by whoever hosts the row; nothing in this class updates it from pointer events.
        /// </summary>
        public static readonly DependencyProperty IsMouseOverProperty =
            DependencyProperty.Register("IsMouseOver",
                                       typeof(bool),
                                       typeof(DataGridRowPresenter),
                                       new PropertyMetadata(false, OnIsMouseOverPropertyChanged));

        private static void OnIsMouseOverPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            DataGridRowPresenter row = d as DataGridRowPresenter;
            if (row != null)
            {
                row.UpdateForeground();
            }
        }

        public bool IsMouseOver
        {
            get { return (bool)GetValue(IsMouseOverProperty); }
            set { SetValue(IsMouseOverProperty, value); }
        }
        #endregion

        public DataGridRowPresenter()
        {
            // Refreshing when the DataContext changes means each newly assigned item, including
            // the first, gets the brush that matches the current flags.
            this.DataContextChanged+=OnDataGridRowPresenterDataContextChanged;
        }

        void   OnDataGridRowPresenterDataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            UpdateForeground();
        }

        /// <summary>
        /// A state whose brush is null falls through to the next one. For example, hovering with no
        /// MouseOverForeground uses SelectedForeground if the row is selected, otherwise
        /// NormalForeground. If every brush that applies is null, Foreground is left as it was.
        /// </summary>
        void UpdateForeground()
        {
            if(IsMouseOver && MouseOverForeground != null)
            {
                Foreground = MouseOverForeground;
            }
            else if(IsSelected && SelectedForeground != null)
            {
                Foreground = SelectedForeground;
            }
            else if(NormalForeground != null)
            {
                Foreground = NormalForeground;
            }
        }
    }
}
