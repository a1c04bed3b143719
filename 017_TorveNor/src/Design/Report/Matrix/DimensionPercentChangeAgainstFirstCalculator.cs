using System.Collections.Generic;
using System.Data;
using System.Linq;
using TorveNor.Design.Report.Matrix.Dimensions;
using TorveNor.Utilities;

namespace TorveNor.Design.Report.Matrix
{
    /// <summary>
    /// A calculator that will compute the difference between the row and its value against
    /// the first row in that dimensions values as a fraction of the first rows value.
    /// The opposing dimension is then applied to this calculation, and then opposingDimension
    /// and dimension are swapped and the value from the opposingDimension into the calculation is computed
    /// and returned
    /// </summary>
    /// <example>
    /// Revenue first month = 400, current month = 420
    /// This calculator would then compute (420 - 400) / 400 = 0.05
    /// Then lets assume that this is displayed as a row and that a column is the count of opportunities
    /// to display both partners, and products with this 0.05 value
    /// The count for the partners would be 8 (5%)
    /// The count for the products would be 16 (5%)
    /// The count for the opportunities would be 160 (the row intersection is not required)
    /// </example>
    public class DimensionPercentChangeAgainstFirstCalculator : ICalculator
    {
        /// <summary>
        /// Returns a fraction, not a percentage: a first-group value of 400 and a cell value of 420
        /// give (420 - 400) / 400 = 0.05. Null means no comparison can be made.
        /// </summary>
        public decimal? Calculate(DataRow[] rows, DataDimension dimension, DataDimension opposingDimension, Output output)
        {
            // find siblings for dimension
            IList<DataDimension> dimensions = dimension.Parent?.Children;
            // A dimension without a parent is a top-level row or column, so its siblings are the
            // whole top-level list that contains it. Columns are checked first.
            if (dimension.Parent == null)
            {
                // Both axes must have entries, even though only the axis holding the dimension is
                // used afterwards.
                if (output.Rows == null || output.Rows.Count == 0 ||
                    output.Columns == null || output.Columns.Count == 0)
                {
                    return null;
                }

                if (output.Columns.Contains(dimension))
                {
                    dimensions = output.Columns;
                }
                else if (output.Rows.Contains(dimension))
                {
                    dimensions = output.Rows;
                }
                else
                {
                    return null;
                }
            }

            if (dimensions == null || dimensions.Count == 0)
            {
                return null;
            }

            // find the first dimension
            var firstDimension = dimensions.First();

            // A first group with no rows has no baseline, so no change can be reported.
            if (firstDimension.Rows.Length == 0)
            {
                return null;
            }

            // Calculate the count for the opposing dimension in the first dimension
            var opposingRows = new HashSet<DataRow>(opposingDimension.Rows);
            // The baseline is limited to rows shared by the opposing dimension and the first
            // sibling, which mirrors how the current cell's rows are formed.
            opposingRows.IntersectWith(new HashSet<DataRow>(firstDimension.Rows));

            // The opposing calculator is used for both baseline and current value, so the two
            // numbers are always on the same scale. Without it, both are plain row counts.
            var priorDimensionCount = opposingDimension.Calculator != null
                ? opposingDimension.Calculator.Calculate(opposingRows.ToArray(), firstDimension, opposingDimension, output)
                : opposingRows.Count;

            // A zero or missing baseline would divide by zero or give nothing to compare, so null
            // is returned.
            if (priorDimensionCount is null or 0)
            {
                return null;
            }

            // Calculate the count for the opposing dimension for the specific row
            var count = opposingDimension.Calculator != null
                ? opposingDimension.Calculator.Calculate(rows, dimension, opposingDimension, output)
                : rows.Length;

            if (count is null)
            {
                return null;
            }

            // If the dimension is itself the first sibling, the result is 0 whenever its rows
            // match the baseline.
            var difference = count - priorDimensionCount;
            return difference / priorDimensionCount;
        }

        public decimal? Calculate(System.Collections.Generic.IEnumerable<decimal> values, DataDimension opposingDimension = null)
        {
            return null;
        }
    }
}
