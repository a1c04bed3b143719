/*
 * Summary calculator that divides a count of items by a fixed number of units, giving an average
 * per unit such as rows per day.
 */
using System.Collections.Generic;
using System.Data;

namespace TorveNor.Design.Report.Matrix.Dimensions
{
    /// <summary>
    /// Calculates the Average count of rows per unit (e.g. day)
    /// </summary>
    public class AveragePerCalculator : ICalculator
    {
        private int units = 1;

        public AveragePerCalculator(int units)
        {
            // Zero is rejected here because both Calculate methods divide by units.
            if (units == 0)
            {
                throw new LoggedException("cannot have units at 0");
            }

            this.units = units;
        }

        public decimal? Calculate(DataRow[] rows, DataDimension dimension, DataDimension opposingDimension, Output output)
        {
            // Example: 30 rows with units 7 gives 30 / 7 ≈ 4.29; the decimal cast keeps the
            // fraction.
            return (decimal)rows.Length / units;
        }

        public decimal? Calculate(IEnumerable<decimal> values, DataDimension opposingDimension)
        {
            int count = 0;
            foreach (var value in values)
            {
                // Only the number of values matters; their sizes are ignored.
                count++;
            }
            return (decimal)count / units;
        }
    }
}
