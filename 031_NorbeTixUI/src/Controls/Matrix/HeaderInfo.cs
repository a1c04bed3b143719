/*
 * Model of one matrix header node: tree links, geometry and collapse flags, with PropertyChanged
 * so bound views refresh. A width change on one header spreads through UpdateNext, UpdateParent
 * and UpdatePosition: every later sibling moves with its subtree, each ancestor resizes, and each
 * ancestor's later siblings move too. Bound turns the stored geometry into the rectangle that
 * BuildVisual places on a Canvas. The command properties hand this header to its Owner for
 * toggling or hiding.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using TorveNor.Design.Report.Matrix;

namespace NorbeTix.UI.Controls.Matrix
{
    public class HeaderInfo : INotifyPropertyChanged
    {
        public HeaderInfo()
        {
            this.Children = new List<HeaderInfo>();
            this.Cells = new List<CellInfo>();
            this.Level = 0;
        }

        public DataDimension Dimension { get; set; }
        public MatrixInfo Owner { get; set; }
        public HeaderInfo Parent { get; set; }
        public HeaderInfo Next { get; set; }
        public HeaderInfo Previous { get; set; }
        public List<HeaderInfo> Children { get; protected set; }
        public bool IsCellCollapser { get; set; }

        bool areCellsCollapsed = false;
        /// <summary>
        /// Setting pushes the same flag to every cell in Cells and always notifies, even when the
        /// value is unchanged.
        /// </summary>
        public bool AreCellsCollapsed 
        {
            get { return areCellsCollapsed; }
            set
            {
                areCellsCollapsed = value;
                foreach (var cell in this.Cells)
                    cell.IsCollapsed = value;

                // visibility change
                OnPropertyChanged("AreCellsCollapsed");
            }
        }

		public bool HasChildren
		{
			get
			{
				return this.Children.Count > 0;
			}
		}

        /// <summary>
        /// A single child does not count, since a lone child is already kept at least as wide as
        /// its parent by ComputeMinWidth.
        /// </summary>
        public bool IsCollapsable 
        { 
            get
            {
                return this.Children.Count > 1;
            } 
        }

        bool isCollapsed;
        public bool IsCollapsed
        {
            get { return this.isCollapsed; }
            // Only subclasses can change this, and PropertyChanged fires only on a real change.
            protected set
            {
                if (isCollapsed != value)
                {
                    this.isCollapsed = value;
                    OnPropertyChanged("IsCollapsed");
                }
            }
        }

        bool hasCollapsedChildren;
        public bool HasCollapsedChildern
        {
            get { return this.hasCollapsedChildren; }
            protected set
            {
                if (this.hasCollapsedChildren != value)
                {
                    this.hasCollapsedChildren = value;
                    this.OnPropertyChanged("HasCollapsedChildern");
                }
            }
        }

        public List<CellInfo> Cells { get; protected set; }

        public string Caption { get; set; }
        public int Id { get; set; }

        public Rect Bound
        {
            get
            {
                // Get min width
                var minWidth = this.ComputeMinWidth();
                var minHeight = this.ComputeMinHeight();

                // Collapsed headers report only their minimal size; expanded ones never report
                // less than MinWidth or MinHeight.
                if (this.IsCollapsed)
                    return new Rect(this.X, this.Y, minWidth, minHeight);
                else
                    return new Rect(this.X, this.Y, Math.Max(this.Width, this.MinWidth), Math.Max(this.Height, this.MinHeight));
            }
        }

        public double X { get; set; }
        public double Y { get; set; }

        protected double width;
        public double Width
        {
            get
            {
                return width;
            }
            // Every assignment runs the width hook and notifies, even with an equal value, so
            // UpdateParent always re-stretches ancestor cells.
            set
            {
                width = value;
                OnHeaderWidthChanged();
                OnPropertyChanged("Width");
            }
        }
        protected double height;
        public double Height
        {
            get
            {
                return height;
            }
            set
            {
                height = value;
                OnHeaderHeightChanged();
                OnPropertyChanged("Height");
            }
        }

        public double MinWidth { get; set; }
        public double MinHeight { get; set; }

        public int Index { get; set; }
        public int Level { get; set; }

        public virtual void Collapse()
        {
        }

        public virtual void Expand()
        {
        }


        protected virtual void OnHeaderWidthChanged()
        {
        }

        protected virtual void OnHeaderHeightChanged()
        {
        }

        protected double ComputeMinWidth()
        {
            var minWidth = this.MinWidth;

            // An only child must be at least as wide as its parent, e.g. MinWidth 30 under a
            // 90-wide parent with one child gives 90.
            if (this.Parent != null && this.Parent.Children.Count == 1)
                minWidth = Math.Max(minWidth, this.Parent.Width);

            return minWidth;
        }

        protected double ComputeMinHeight()
        {
            return this.MinHeight;
        }

        // Builds instance of FrameworkElement.
        public HeaderInfoView BuildVisual(bool center = false)
        {
            // Width, Height and Canvas position are copied once from Bound; later changes to X, Y
            // or Width are not pushed to this visual by this method.
            var visual = new HeaderInfoView(this);

            var rect = this.Bound;
            visual.SetValue(HeaderInfoView.WidthProperty, rect.Width);
            visual.SetValue(HeaderInfoView.HeightProperty, rect.Height);
            Canvas.SetLeft(visual, rect.Left);
            Canvas.SetTop(visual, rect.Top);

            return visual;
        }

        public ICommand ToggleExpandCollapse
        {
            get
            {
                // Each read creates a new command bound to this header.
                return new ToggleCollapseExppandCommand(this);
            }
        }

        public ICommand RemoveDimension
        {
            get
            {
                return new HideDimensionCommand(this);
            }
        }

        public ICommand ToggleExpandCollapseCells
        {
            get { return new ToggleExpandCollapseCellsCommand(this); }
        }

        public bool ShowRemoveControl { get; set; }

        /// <summary>
        /// Moves every sibling after this one, with all their descendants; this header itself stays
        /// put.
        /// </summary>
        internal void UpdateNext(double offsetX, double offsetY)
        {
            var next = this.Next;
            while (next != null)
            {
                next.UpdatePosition(offsetX, offsetY);
                next = next.Next;
            }
        }


        internal void UpdateParent(double offsetX, double offsetY)
        {
            var parent = this.Parent;
            // Example: offsetX -80 from a collapsing header makes its parent 80 narrower and moves
            // the parent's later siblings left 80, then repeats for the grandparent and on up to
            // the root.
            while (parent != null)
            {
                // Updates width
                parent.Width = parent.Width + offsetX;
                parent.Height = parent.Height + offsetY;

                parent.UpdateNext(offsetX, offsetY);
                parent = parent.Parent;
            }
        }

        internal void UpdatePosition(double offsetX, double offsetY)
        {
            this.X = this.X + offsetX;
            this.Y = this.Y + offsetY;

            // Recursion moves the whole subtree together.
            foreach (var child in this.Children)
                child.UpdatePosition(offsetX, offsetY);
        }

        #region INotifyPropertyChanged members
        public event PropertyChangedEventHandler PropertyChanged;

        private void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }
        #endregion
    }
}
