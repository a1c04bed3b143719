using System.Collections.Generic;
using System.Data;

namespace TorveNor.Design.Report.Matrix
{
    /// <summary>
    /// Computes the percentage entry of a dimension: the value of a cell as a fraction of the
    /// value of the whole opposing dimension it lies in. With 40 of a column's 160 rows in the cell
    /// the result is 0.25. The opposing dimension's calculator gives both values when it has one;
    /// otherwise both are row counts. GetInstance gives the calculator of each percentage kind.
    /// </summary>
    public class DimensionPercentCalculator : ICalculator
    {
        public static ICalculator GetInstance(PercentCalculationType percentCalculationType)
        {
            switch (percentCalculationType)
            {
                case PercentCalculationType.ChangeFromFirst:
                    return new DimensionPercentChangeAgainstFirstCalculator();
                case PercentCalculationType.ChangeFromPrior:
                    return new DimensionPercentChangeAgainstPriorCalculator();
                default:
                    return new DimensionPercentCalculator();
            }
        }

        /// <summary>
        /// Null when the opposing dimension has no value to compare with.
        /// </summary>
        public decimal? Calculate(DataRow[] rows, DataDimension dimension, DataDimension opposingDimension, Output output)
        {
            if (opposingDimension == null || opposingDimension.Rows == null)
                return null;

            decimal? total = opposingDimension.Calculator != null
                ? opposingDimension.Calculator.Calculate(opposingDimension.Rows, opposingDimension, dimension, output)
                : opposingDimension.Rows.Length;
            if (total is null or 0)
                return null;

            decimal? part = opposingDimension.Calculator != null
                ? opposingDimension.Calculator.Calculate(rows ?? new DataRow[0], dimension, opposingDimension, output)
                : (rows ?? new DataRow[0]).Length;
            if (part is null)
                return null;

            return part / total;
        }

        public decimal? Calculate(IEnumerable<decimal> values, DataDimension opposingDimension = null)
        {
            return null;
        }
    }
}
