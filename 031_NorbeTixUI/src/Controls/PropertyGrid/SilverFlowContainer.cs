/*
 * Lays out SilverNode children in columns and indents each node by its Level times 10. With
 * AutoSize on, measure picks the column count from the widest indented node and deals visible
 * nodes in turn into per-column lists, which arrange then stacks from the top. With AutoSize off,
 * measure only works out a height, and when the column lists are empty arrange flows nodes down
 * one column and on into the next. The columns dictionary and columnWidth are shared between the
 * passes, so arrange uses whatever the last measure left. Measure and arrange here handle only
 * SilverNode children.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using NorbeTix.UI.Controls.Timber;

namespace NorbeTix.UI.Controls.PropertyGrid
{
    public class SilverFlowContainer : Panel
    {
        public SilverFlowContainer()
        {

        }

        /// <summary>
        /// Defaults to 1; TwoStepMeasure overwrites it, replacing any value set from outside.
        /// </summary>
        public static readonly DependencyProperty ColumnsProperty =
            DependencyProperty.Register( "Columns", typeof(int), typeof(SilverFlowContainer), new PropertyMetadata(1) );

        /// <summary>
        /// A vertical gap added after each arranged node.
        /// </summary>
        public static readonly DependencyProperty SpaceBetweenItemsProperty =
            DependencyProperty.Register( "SpaceBetweenItems", typeof(double), typeof(SilverFlowContainer), new PropertyMetadata(0.0) );

        public static readonly DependencyProperty AutoSizeProperty =
            DependencyProperty.Register("AutoSize", typeof(Boolean), typeof(SilverFlowContainer), new PropertyMetadata(false));

        public int Columns
        {
            get { return (int)GetValue( ColumnsProperty ); }
            set { SetValue( ColumnsProperty, value ); }
        }

        public double SpaceBetweenItems
        {
            get { return (double)GetValue( SpaceBetweenItemsProperty ); }
            set { SetValue( SpaceBetweenItemsProperty, value ); }
        }
        public bool AutoSize
        {
            get { return (bool)GetValue(AutoSizeProperty); }
            set { SetValue(AutoSizeProperty, value); }
        }

        protected override Size MeasureOverride( Size availableSize )
        {
            Size size = AutoSize ? TwoStepMeasure( availableSize ) : OnStepMeasure( availableSize );
            return size;
        }
        
        /// <summary>
        /// Stores columnWidth as the available width divided by Columns, so 600 across 3 columns
        /// gives 200. Nodes are measured unconstrained. Their heights plus the gap are added up
        /// until the next node would pass the available height, and then the running total restarts
        /// at zero. The returned height is the largest running total, and the width is all of the
        /// available width.
        /// </summary>
        private Size OnStepMeasure( Size availableSize )
        {
            double columnsXIncrements = 0;
            double totalHeight = 0;
            double columnsWidth = 0;

            columnWidth = availableSize.Width / Columns;
            int currentColumn = 1;

            foreach ( var item in this.Children.OfType<SilverNode>() )
            {
                if ( item.Visibility == Visibility.Collapsed )
                    item.Measure( new Size( 0, 0 ) );
                else
                    item.Measure( new Size( double.PositiveInfinity, double.PositiveInfinity ) );

                if ( totalHeight + item.DesiredSize.Height > availableSize.Height )
                {
                    totalHeight = 0;
                    currentColumn++;
                    columnsXIncrements = currentColumn * columnWidth;
                }
                else
                {
                    totalHeight += item.DesiredSize.Height + SpaceBetweenItems;
                }
                
                columnsWidth = Math.Max(columnsWidth, totalHeight);
            }

            return new Size( availableSize.Width, columnsWidth );
        }
        
        private Size TwoStepMeasure( Size availableSize )
        {
            List<FrameworkElement> children = new List<FrameworkElement>();
            double maxWidth = 0;
            double maxHeight = 0;
            double maxLevelWidth;

            foreach ( var item in this.Children.OfType<SilverNode>() )
            {
                if ( item.Visibility == Visibility.Collapsed )
                {
                    item.Measure( new Size( 0, 0 ) );
                    continue;
                }

                // Clearing MaxWidth lets the node report its natural width, because earlier passes
                // cap MaxWidth to the column width.
                item.MaxWidth = double.PositiveInfinity;
                item.Measure( new Size( availableSize.Width, double.PositiveInfinity ) );
                // A node at Level 2 with a width of 180 needs 200 once indented.
                maxLevelWidth = item.Level * 10 + item.DesiredSize.Width;
                maxWidth = Math.Max( maxWidth, maxLevelWidth );
                maxHeight = Math.Max( maxHeight, item.DesiredSize.Height );
                children.Add( item );
            }

            // With no visible nodes, or only zero-sized ones, the panel falls back to the
            // available size, which also keeps the column division below from dividing by zero.
            if ( maxWidth == 0 )
            {
                maxWidth = availableSize.Width;
            }
            if ( maxHeight == 0 )
            {
                maxHeight = availableSize.Height;
            }
            double suggestedWidth = availableSize.Width;
            // With fewer than two visible nodes, the panel suggests half the width, unless that
            // leaves less than 20 spare. With 600 available, a 290-wide node gets 600 (300 − 290 =
            // 10), while a 200-wide node gets 300.
            if (children.Count < 2)
            {
                suggestedWidth = suggestedWidth/2;
                if (suggestedWidth - maxWidth < 20)
                {
                    maxWidth = suggestedWidth = availableSize.Width;
                }
            }
            // For example, 600 / 200 gives 3 columns, which becomes 2 if only two nodes are
            // visible. With no visible nodes Columns becomes 0, no lists are made, and arrange
            // takes the flow path.
            Columns = Math.Max( 1, (int) Math.Floor(suggestedWidth/ maxWidth) );
            if (Columns > children.Count)
            {
                Columns = children.Count;
            }
            columnWidth = suggestedWidth/Columns;
            double heigth = 0;
            int currentColumn = 0;
            columns.Clear();
            // The lists are rebuilt on every pass, keyed 0 to Columns − 1.
            for ( int i = 0; i < Columns; i++ )
                columns[ i ] = new List<FrameworkElement>();

            // Deals nodes in turn: five nodes across two columns put nodes 1, 3 and 5 in column 0
            // and nodes 2 and 4 in column 1, so the order reads across rows.
            foreach ( var item in children )
            {
                if ( columns.ContainsKey( currentColumn ) )
                    columns[ currentColumn ].Add( item );

                if ( currentColumn < Columns - 1 )
                    currentColumn++;
                else
                    currentColumn = 0;            
            }

            // The panel height is the tallest column: the sum of its node heights plus one gap
            // between each pair. Each node is also capped to the column width here, without
            // allowing for its indentation.
            for ( int i = 0; i < Columns; i++ )
            {
                double tmpHeigth = 0;
                if ( columns.ContainsKey( i ) )
                {
                    foreach ( var item in columns[ i ] )
                    {
                        tmpHeigth += item.DesiredSize.Height;
                        item.MaxWidth = columnWidth;
                    }
                    tmpHeigth += SpaceBetweenItems * (columns[ i ].Count - 1);
                }
                heigth = Math.Max( heigth, tmpHeigth );
            }


            // The reported width is the suggested width, which can be half of the available width.
            return new Size( suggestedWidth, heigth );
        }

        /// <summary>
        /// Filled only by TwoStepMeasure; arrange uses the column layout whenever it holds any
        /// lists.
        /// </summary>
        Dictionary<int, List<FrameworkElement>> columns = new Dictionary<int, List<FrameworkElement>>();

        /// <summary>
        /// Written by both measure paths and used by arrange to place columns.
        /// </summary>
        private double columnWidth = 0;

        protected override Size ArrangeOverride( Size finalSize )
        {
            Size size = base.ArrangeOverride( finalSize );

            int currentColumn = 0;

            // Column layout: x = i × columnWidth + Level × 10, and the width shrinks by the same
            // indentation. In column 1 with a column width of 300, a Level 1 node sits at x 310
            // with a width of 290.
            if ( columns.Count > 0 )
            {
                for ( int i = 0; i < columns.Count; i++ )
                {
                    double columnsXIncrements = i * columnWidth;
                    double totalHeight = 0;

                    foreach ( var item in columns[ i ].OfType<SilverNode>() )
                    {
                        double indentifent = item.Level * 10;
                        double x = columnsXIncrements + indentifent;
                        double y = totalHeight;

                        double width = Math.Max( 0, columnWidth - indentifent );
                        double height = Math.Max( 0, item.DesiredSize.Height );

                        if ( item.Visibility == Visibility.Collapsed )
                        {
                            item.Arrange( new Rect( 0, 0, 0, 0 ) );

                        }
                        else
                        {
                            item.Arrange( new Rect( x, y, width, height ) );
                            // The cap stays on the node until TwoStepMeasure clears it on the next
                            // AutoSize measure.
                            item.MaxWidth = width;
                            totalHeight += item.DesiredSize.Height + SpaceBetweenItems;

                        }
                    }
                }
                return size;
            }
            
            // Flow layout, used when no column lists exist.
            double columnsXIncrements2 = 0;

            double totalHeight2 = 0;

            // Moves to the next column when a node would pass the final height, but never past the
            // last column.
            foreach ( var item in this.Children.OfType<SilverNode>() )
            {
                // row 

                if ( (totalHeight2 + item.DesiredSize.Height) > finalSize.Height && currentColumn < Columns - 1 )
                {
                    totalHeight2 = 0;
                    currentColumn++;
                    columnsXIncrements2 = currentColumn * columnWidth;
                }

                // indetation
                double indentifent = item.Level * 10;
                double x = columnsXIncrements2 + indentifent;
                double y = totalHeight2;

                double width = Math.Max( 0, this.columnWidth - indentifent );
                double height = Math.Max( 0, item.DesiredSize.Height );

                // Collapsed nodes, and nodes that still do not fit in the last column, are
                // arranged into an empty rectangle and add no height.
                if ( item.Visibility == Visibility.Collapsed || totalHeight2 + height > finalSize.Height )
                {
                    item.Arrange( new Rect( 0, 0, 0, 0 ) );
                    continue;
                }

                item.Arrange( new Rect( x, y, width, height ) );
                item.MaxWidth = width;

                totalHeight2 += item.DesiredSize.Height + SpaceBetweenItems;
            }

            return size;
        }
    }
}
