/*
 * Lays out a table cell's child elements in the host panel taken from its template and sizes
 * percent-width children against the cell's width. Children are queued with AddChildren and placed
 * by Render when the template is applied. Render records one width per child, and MeasureOverride
 * later turns the star entries into pixel widths.
 */
using System.Collections.Generic;
using System;
using System.Windows;
using System.Windows.Controls;

namespace NorbeTix.UI.Controls.Matrix
{
    [TemplatePart(Name = ChildrenHostElement, Type = typeof(Panel))]
    public class TableCellView : Control
    {
        private const string ChildrenHostElement = "PART_ChildrenHost";
        private Panel hostElement;
        private List<FrameworkElement> children;
		private bool useGridLayout = true;

        private List<GridLength> widths = new List<GridLength>();
        public TableCellView()
        {
            children = new List<FrameworkElement>();
        }
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            // An element can sit in only one panel, so the old host is emptied before the children
            // are added to the new one.
            if (hostElement != null)
                hostElement.Children.Clear();
            hostElement = GetTemplateChild(ChildrenHostElement) as Panel;
            Render();
        }

        public void AddChildren(FrameworkElement element)
        {
            if (children != null)
            {
                if (TableView.GetIsWidthPercent(element))
                    useGridLayout = true;
                children.Add(element);
            }
        }

        public int ItemsCount
        {
            get { return children.Count; }
        }

        protected override Size MeasureOverride(Size availableSize)
        {
            Size size = base.MeasureOverride(availableSize);
			if (useGridLayout)
			{
				for (int i = 0; i < widths.Count; i++)
				{
					GridLength width = widths[i];
					if (width.GridUnitType == System.Windows.GridUnitType.Star)
					{
						// A star value is a fraction: 0.3 with 500 available sets Width to 150.
						// When the width is unbounded, it scales the base measured width instead.
						double measure = double.IsPositiveInfinity(availableSize.Width)
												? size.Width * width.Value
												: availableSize.Width*width.Value;
						// Render filled widths in the same order as children, so index i names the
						// same child.
						var child = children[i];
						child.Width = measure;
					}
				}
			}
			return size;
        }

		private void Render()
		{
			if (hostElement == null)
				return;
			if (useGridLayout)
			{
				int counter = 0;


				List<GridLength> previous = new List<GridLength>(widths);
				widths.Clear();
				foreach (FrameworkElement child in children)
				{
					FrameworkElement element = child;
					GridLength width = new GridLength();
					// A percent child's Width is reset to NaN below, so on a repeat render only
					// the earlier star entry keeps its percentage.
					if (counter < previous.Count && previous[counter].IsStar)
						width = previous[counter];
					else if (!double.IsNaN(element.Width))
					{
						if (TableView.GetIsWidthPercent(element))
						{
							width = new GridLength(element.Width, System.Windows.GridUnitType.Star);
							element.Width = double.NaN;
						}
						else
						{
							width = new GridLength(element.Width, System.Windows.GridUnitType.Pixel);
						}

					}
					widths.Add(width);

					hostElement.Children.Add(element);
					counter++;
				}
			}
			else
			{
				foreach (FrameworkElement child in children)
				{
					FrameworkElement element = child;
					hostElement.Children.Add(element);
				}
			}
		}
    }
}
