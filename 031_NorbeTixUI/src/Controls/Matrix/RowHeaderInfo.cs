/*
 * Links row headers into a tree and shifts layout when a row folds or unfolds. Collapse and Expand
 * pass this row's height above its minimum to the following rows and to the parent.
 */
namespace NorbeTix.UI.Controls.Matrix
{
    public class RowHeaderInfo : HeaderInfo
    {
        public int AddRow(RowHeaderInfo row)
        {
            row.Parent = this;
            row.Level = Level + 1;
            // The index is the child count before adding, so the return value is the new row's
            // zero-based position and the first child gets no sibling links.
            int previousIndex = row.Index = Children.Count;
            Children.Add(row);
            if (previousIndex > 0)
            {
                row.Previous = Children[previousIndex - 1];
                Children[previousIndex - 1].Next = row;
            }
            return previousIndex;
        }

        public override void Collapse()
        {
            IsCollapsed = true;

            double headingMinHeight = ComputeMinHeight();
            double delta = 0.0;
            // Height 60 with minimum 20 gives delta 40. A minimum of zero or less shifts by the
            // whole height, and a height at or below the minimum shifts nothing.
            if (Height - headingMinHeight > 0)
                delta = headingMinHeight > 0 ? Height - headingMinHeight : Height;

            if (delta != 0)
            {
                UpdateNext(0.0, -delta);
                UpdateParent(0.0, -delta);
            }
        }

        public override void Expand()
        {
            IsCollapsed = false;

            double headingMinHeight = ComputeMinHeight();
            double delta = 0.0;
            if (Height - headingMinHeight > 0)
                delta = headingMinHeight > 0 ? Height - headingMinHeight : Height;

            if (delta != 0)
            {
                UpdateParent(0.0, delta);
                UpdateNext(0.0, delta);
            }
        }
    }
}
