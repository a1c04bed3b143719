/*
 * A WPF control that fills a templated rectangle with a brush and runs a bound command when
 * clicked with the left mouse button. The Brush property's change callback and OnApplyTemplate
 * both call UpdatePreview, so the fill is correct whichever of the two happens last. Assigning a
 * Command subscribes to its CanExecuteChanged and copies CanExecute into IsEnabled. Mouse enter
 * and leave switch between the Hover and Normal visual states.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;

using ControlEx = System.Windows.Controls.Control;

namespace NorbeTix.UI.Themes
{
    [TemplatePart(Name = "previewRectangle", Type = typeof(Rectangle))]
    [TemplateVisualState(Name = "Normal", GroupName = "Common")]
    [TemplateVisualState(Name = "Hover", GroupName = "Common")]
    public class BrushPreview : ControlEx
    {
        private Rectangle previewRectangle;

        public BrushPreview()
        {
            // CanExecute is checked again at click time, so a command that became unavailable
            // without raising CanExecuteChanged is still not run.
            this.MouseLeftButtonDown += (sender, args) =>
            {
                if (this.Command != null && this.Command.CanExecute(this))
                    this.Command.Execute(this);
            };
        }

        #region Brush

        /// <summary>
        /// Every change, including the first assignment, goes through OnBrushChanged to repaint the
        /// rectangle; until then the default light gray brush applies.
        /// </summary>
        public static DependencyProperty BrushProperty = DependencyProperty.Register(
            "Brush",
            typeof(Brush),
            typeof(BrushPreview),
            new PropertyMetadata(new SolidColorBrush(Colors.LightGray), OnBrushChanged));

        private static void OnBrushChanged(DependencyObject sender, DependencyPropertyChangedEventArgs args)
        {
            var control = sender as BrushPreview;
            if (control != null)
            {
                control.UpdatePreview();
            }
        }

        public Brush Brush
        {
            get
            {
                return (Brush)GetValue(BrushProperty);
            }
            set
            {
                SetValue(BrushProperty, value);
            }
        }

        #endregion

        #region Command

        public static readonly DependencyProperty CommandProperty =
            DependencyProperty.Register("Command", typeof(ICommand), typeof(BrushPreview),
                                        new PropertyMetadata(null, OnCommandPropertyChanged));

        private static void OnCommandPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            (d as BrushPreview).OnCommandChanged(e);
        }

        public ICommand Command
        {
            get
            {
                return (ICommand)this.GetValue(CommandProperty);
            }
            set
            {
                this.SetValue(CommandProperty, value);
            }
        }

        /// <summary>
        /// The old command is unsubscribed before the new one is subscribed, so a replaced command
        /// no longer toggles this control. The handler is then called once directly, so IsEnabled
        /// matches the new command without waiting for an event.
        /// </summary>
        private void OnCommandChanged(DependencyPropertyChangedEventArgs e)
        {
            var oldCommand = e.OldValue as ICommand;
            var newCommand = e.NewValue as ICommand;
            if (oldCommand != null)
            {
                oldCommand.CanExecuteChanged -= HandleCanExecuteChanged;
            }
            if (newCommand != null)
            {
                newCommand.CanExecuteChanged += HandleCanExecuteChanged;
            }
            HandleCanExecuteChanged(newCommand, EventArgs.Empty);
        }

        /// <summary>
        /// When Command is set to null, IsEnabled keeps whatever value it last had.
        /// </summary>
        private void HandleCanExecuteChanged(object sender, EventArgs e)
        {
            if (this.Command != null)
                this.IsEnabled = this.Command.CanExecute(this);
        }

        #endregion

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            // This is null when the template has no part by that name or the part is not a
            // Rectangle; UpdatePreview then does nothing.
            previewRectangle = GetTemplateChild("previewRectangle") as Rectangle;
            UpdatePreview();
        }

        protected override void OnMouseEnter(System.Windows.Input.MouseEventArgs e)
        {
            base.OnMouseEnter(e);
            // Passing true lets any transitions defined in the template animate the change.
            VisualStateManager.GoToState(this, "Hover", true);
        }

        protected override void OnMouseLeave(System.Windows.Input.MouseEventArgs e)
        {
            base.OnMouseLeave(e);
            VisualStateManager.GoToState(this, "Normal", true);
        }

        /// <summary>
        /// Before the template is applied the field is null and this call does nothing;
        /// OnApplyTemplate later applies the current brush.
        /// </summary>
        private void UpdatePreview()
        {
            if (previewRectangle != null)
                previewRectangle.Fill = Brush;
        }
    }
}
