/*
 * Keeps label widths in line across property rows by sharing one width value. On first load it
 * looks for a provided ContextEditor, or else for the nearest SilverNodeContainer ancestor, and
 * binds SuggestedWidth two-way to that container's LabelWidth. Each row's measure can then widen
 * the shared value, and the other bound rows pick up the change. When a ContextEditor is found,
 * LabelWidth is also reset from the editor's width and label percentage on load and on every size
 * change, and set to zero below 350 pixels. Arrange places the content at the left or right edge
 * of the measured width.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;
using NorbeTix.UI.Controls.Timber;

namespace NorbeTix.UI.Controls.PropertyGrid
{
    public sealed class SameSizeContent : ContentControl
    {
        /// <summary>
        /// Containers narrower than this get a LabelWidth of 0 instead of a percentage of their
        /// width.
        /// </summary>
        const double minContainterWidth = 350;
        public static DependencyProperty LabelWidthProperty = DependencyProperty.RegisterAttached( "LabelWidth", typeof( double ), typeof( Control ), null );
        public static void SetLabelWidth(DependencyObject target, double value)
        {
            SameSizeContent content = target as SameSizeContent;
            // Only grows the value, up to a cap: result = min(cap, max(current, value)). The cap
            // is maxLabelSize for a SameSizeContent and 100 for anything else, so raising 80 to
            // 150 on another element stores 100. The direct SetValue calls in this class skip this
            // clamp.
            target.SetValue( LabelWidthProperty, Math.Min( content == null ? 100 : content.maxLabelSize, Math.Max( GetLabelWidth( target ), value ) ) );
        }
        public static double GetLabelWidth(DependencyObject target)
        {
            return (double)target.GetValue( LabelWidthProperty );
        }

        public static DependencyProperty SuggestedWidthProperty = DependencyProperty.Register(
             "SuggestedWidth", typeof( double ), typeof( SameSizeContent ), new PropertyMetadata( 0.0, OnSuggestedWidthChanged ) );

        /// <summary>
        /// Any change to the shared width re-measures this row so that it takes on the new width.
        /// </summary>
        static void OnSuggestedWidthChanged(DependencyObject sender, DependencyPropertyChangedEventArgs args )
        {
            SameSizeContent content = sender as SameSizeContent;
            content.InvalidateMeasure();
        }

        public double SuggestedWidth
        {
            get { return (double)GetValue( SuggestedWidthProperty ); }
            set { SetValue( SuggestedWidthProperty, value ); }
        }

        #region Constructors

        public SameSizeContent()
        {
            this.IsTabStop = false;
            this.Loaded += new RoutedEventHandler( OnSameSizeContentLoaded );
            this.Unloaded += new RoutedEventHandler( OnSameSizeContentUnloaded );
        }
        /// <summary>
        /// Set only after the binding is made, so a later Loaded event re-attaches the size handler
        /// instead of binding again.
        /// </summary>
        private bool bound = false;
        /// <summary>
        /// The ContextEditor whose SizeChanged events are watched; it stays null when no editor is
        /// found.
        /// </summary>
        private ContextEditor sizeSource = null;
        /// <summary>
        /// Starts at 200 and is replaced by the editor's LabelMaxWidth when GetContainer finds an
        /// editor.
        /// </summary>
        private int maxLabelSize = 200;
        private bool isRightAlign = false;

        protected override Size MeasureOverride( Size availableSize )
        {
            UIElement content = Content as UIElement;
            // Collapsed or non-UIElement content takes the shared width but no height.
            if ( content == null || content.Visibility == Visibility.Collapsed )
                return new Size( SuggestedWidth, 0 );

            //First look at the label desired size.                                  
            object suggestedWidth = this.ReadLocalValue( SameSizeContent.SuggestedWidthProperty );
            // When SuggestedWidth has no local value, desiredWidth is NaN and only the content's
            // own width counts.
            double desiredWidth = suggestedWidth == DependencyProperty.UnsetValue ? double.NaN : this.SuggestedWidth;

            availableSize = base.MeasureOverride( availableSize );
            // For example, a shared width of 120 with content of 90 gives 120; content of 160
            // gives 160.
            double newMaxWidth = double.IsNaN( desiredWidth ) ? availableSize.Width : Math.Max( desiredWidth, availableSize.Width );

            if ( double.IsNaN( desiredWidth ) || desiredWidth < newMaxWidth )
            {
                // The row writes its wider width back only when it fits within maxLabelSize.
                // Content of 160 with a limit of 200 sets 160 through the binding, and the sibling
                // rows re-measure. Content of 250 is not written back, but this row still reports
                // 250.
                if ( newMaxWidth <= maxLabelSize )
                    this.SuggestedWidth = newMaxWidth;
            }

            return new Size( newMaxWidth, content.DesiredSize.Height );
        }

        protected override Size ArrangeOverride( Size finalSize )
        {
            UIElement content = Content as UIElement;
            if ( content != null && content.Visibility != Visibility.Collapsed )
            {
                FrameworkElement element = content as FrameworkElement;
                if ( element == null )
                    return base.ArrangeOverride( finalSize );

                // Right alignment pushes the content to the far edge: with a final width of 160
                // and content of 100, X is 60 and the width is 100. In both branches the width
                // never exceeds finalSize.
                if ( isRightAlign )
                {
                    element.Arrange( new Rect()
                    {
                        X = Math.Max( 0, finalSize.Width - content.DesiredSize.Width ),
                        Y = 0,
                        Width = Math.Min( finalSize.Width, content.DesiredSize.Width ),
                        Height = finalSize.Height
                    } );
                }
                else
                {
                    element.Arrange( new Rect()
                    {
                        X = 0,
                        Y = 0,
                        Width = Math.Min( finalSize.Width, content.DesiredSize.Width ),
                        Height = finalSize.Height
                    } );
                }

            }
            // The control keeps the full final size even when the content is arranged narrower.
            return finalSize;
        }

        #endregion Constructors

        private void OnSameSizeContentLoaded( object sender, RoutedEventArgs e )
        {
            if ( !bound )
            {
                DependencyObject container = GetContainer();

                // GetContainer also returns null for CodeBehind and WebPage editors, and those
                // cases fall back to the node container too.
                if ( container == null )
                    container = GetNodeContainer();
                // If neither kind of container is found, bound stays false and the next Loaded
                // event tries again.
                if ( container != null )
                {
                    bound = true;
                    Binding binding = new Binding();
                    binding.Source = container;
                    binding.Path = new PropertyPath( "LabelWidth" );
                    binding.Mode = BindingMode.TwoWay;
                    this.SetBinding( SuggestedWidthProperty, binding );
                }
            }
            else if ( sizeSource != null )
            {
                sizeSource.SizeChanged -= new SizeChangedEventHandler( OnContextEditorSizeChanged );
                // The handler is removed before it is added, so repeated loads never subscribe it
                // twice.
                sizeSource.SizeChanged += new SizeChangedEventHandler( OnContextEditorSizeChanged );
            }
        }

        private void OnSameSizeContentUnloaded( object sender, RoutedEventArgs e )
        {
            if ( sizeSource != null )
                sizeSource.SizeChanged -= new SizeChangedEventHandler( OnContextEditorSizeChanged );
        }

        /// <summary>
        /// Walks up the visual parents, starting with this control, and returns null if it reaches
        /// the top of the tree.
        /// </summary>
        private SilverNodeContainer GetNodeContainer()
        {
            DependencyObject parent = this;
            SilverNodeContainer container = null;

            while ( parent != null )
            {
                if ( parent is SilverNodeContainer )
                {
                    container = (SilverNodeContainer)parent;
                    break;
                }
                parent = VisualTreeHelper.GetParent( parent );
            }
            return container;
        }

        private DependencyObject GetContainer()
        {
            ContextEditor container = NorbeTix.UI.Providers.Extenders.GetProvidedStuff<ContextEditor>(this);
            if ( container == null )
                return null;
            // A negative LabelMaxWidth becomes 0; the value is truncated to an int. Both this and
            // the alignment are taken even when the editor type returns null below.
            maxLabelSize = Math.Max( 0, (int)container.LabelMaxWidth );
            isRightAlign = container.HorizontalLabelAlignment == HorizontalAlignment.Right;

            // If this is the code editor, it will have a whole row to itself, never need to align (or be aligned)
            if ( container.EditorType == TorveNor.ServiceLayer.Actions.Common.PropertyEditorType.CodeBehind ||
                container.EditorType == TorveNor.ServiceLayer.Actions.Common.PropertyEditorType.WebPage )
                return null;

            if ( container.ActualWidth < minContainterWidth )
                container.SetValue( LabelWidthProperty, (double)0 );
            else
            {
                // The percentage is clamped to 10–90. For a width of 600, a setting of 25 gives
                // 150 and a setting of 5 gives 60.
                double percent = Math.Max( 10, Math.Min( 90, (int)container.FormModeLabelWidthPercent ) );
                container.SetValue( LabelWidthProperty, container.ActualWidth * percent / 100 );
            }

            sizeSource = container;
            // Unloaded removes this subscription and a later Loaded adds it back.
            container.SizeChanged += new SizeChangedEventHandler( OnContextEditorSizeChanged );
            return container;
        }

        private void OnContextEditorSizeChanged( object sender, SizeChangedEventArgs e )
        {
            // A width below the minimum clears the label width on the editor that raised the
            // event.
            if ( e.NewSize.Width < minContainterWidth )
                ((DependencyObject)sender).SetValue( LabelWidthProperty, (double)0 );
            else
            {
                ContextEditor container = NorbeTix.UI.Providers.Extenders.GetProvidedStuff<ContextEditor>(this);

                if ( container == null ) // default to 30% of the editor available size.
                    ((DependencyObject)sender).SetValue( LabelWidthProperty, (e.NewSize.Width * 30f / 100) );
                else
                {
                    double percent = Math.Max( 10, Math.Min( 90, (int)container.FormModeLabelWidthPercent ) );
                    container.SetValue( LabelWidthProperty, container.ActualWidth * percent / 100 );

                }
            }
            // Re-measures so that the row takes on the recomputed shared width.
            this.InvalidateMeasure();
        }
    }
}
