using System.Collections.Generic;
using System.Data;
using System.Linq;
using TorveNor.Design.Report.Matrix.Dimensions;
using TorveNor.Utilities;

namespace TorveNor.Design.Report.Matrix
{
    /// <summary>
    /// A calculator that will compute the difference between the row and its value against
    /// the prior row in that dimensions values as a fraction of the prior rows value.
    /// The opposing dimension is then applied to this calculation, and then opposingDimension
    /// and dimension are swapped and the value from the opposingDimension into the calculation is computed
    /// and returned
    /// </summary>
    /// <example>
    /// Revenue prior months = 400, current month = 420
    /// This calculator would then compute (420 - 400) / 400 = 0.05
    /// Then lets assume that this is displayed as a row and that a column is the count of opportunities
    /// to display both partners, and products with this 0.05 value
    /// The count for the partners would be 8 (5%)
    /// The count for the products would be 16 (5%)
    /// The count for the opportunities would be 160 (the row intersection is not required)
    /// </example>
    public class DimensionPercentChangeAgainstPriorCalculator : ICalculator
    {
        /// <summary>
        /// Returns a fraction relative to an earlier sibling, for example 400 before and 420 now
        /// gives 0.05. Null means no comparison can be made.
        /// </summary>
        public decimal? Calculate(DataRow[] rows, DataDimension dimension, DataDimension opposingDimension, Output output)
        {
            // find siblings for dimension
            IList<DataDimension> dimensions = dimension.Parent?.Children;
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

            // find the data dimension
            var dataDimensionIndex = -1;

            for (var i = 0; i < dimensions.Count; i++)
            {
                // Siblings are matched by equality, so the first match decides the position when a
                // sibling appears twice.
                if (dimension == dimensions[i])
                {
                    dataDimensionIndex = i;
                    break;
                }
            }

            // The first dimension has no prior
            if (dataDimensionIndex < 1)
            {
                return null;
            }

            DataDimension priorDimension = null;
            int dataDimensions = 0;

            // This walks backwards and counts only DataSelection siblings. The second such sibling
            // found is the baseline, not the nearest one. For siblings [D0, S, D1, D2] with the
            // current one at D2, D1 is the first hit and D0 becomes the prior.
            for (var i = dataDimensionIndex - 1; i >= 0; i--)
            {
                var sibling = dimensions[i];
                if (sibling.DimensionType == DataDimensionType.DataSelection)
                {
                    dataDimensions++;
                    if (dataDimensions == 2)
                    {
                        priorDimension = sibling;
                        break;
                    }
                }
            }

            // With fewer than two earlier Data siblings there is no baseline.
            if (priorDimension == null)
            {
                return null;
            }

            // Calculate the count for the opposing dimension in the relevant prior dimension
            var priorRows = new HashSet<DataRow>(opposingDimension.Rows);
            // The baseline is limited to rows shared by the opposing dimension and the prior
            // sibling.
            priorRows.IntersectWith(new HashSet<DataRow>(priorDimension.Rows));

            // The same opposing calculator is used for both baseline and current value, so they
            // are comparable. Without one, both are row counts.
            var priorDimensionCount = opposingDimension.Calculator != null
                ? opposingDimension.Calculator.Calculate(priorRows.ToArray(), priorDimension, opposingDimension, output)
                : priorRows.Count;

            // Zero or missing baseline returns null to avoid a divide by zero.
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

            var difference = count - priorDimensionCount;
            return difference / priorDimensionCount;
        }

        public decimal? Calculate(System.Collections.Generic.IEnumerable<decimal> values, DataDimension opposingDimension = null)
        {
            return null;
        }
    }
}
