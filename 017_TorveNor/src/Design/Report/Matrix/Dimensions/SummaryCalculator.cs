/*
 * Computes a plain row count for a matrix cell, but only when every row and column dimension of
 * the matrix allows summaries; otherwise the cell gets no value.
 */
using System.Collections.Generic;
using System.Data;
using System.Linq;

namespace TorveNor.Design.Report.Matrix.Dimensions
{
    public class SummaryCalculator : ICalculator
    {
        MatrixDefinition matrixDefinition;

        public decimal? Calculate(DataRow[] rows, DataDimension dimension, DataDimension opposingDimension, Output output)
        {
            if (CalculateSummary(this.matrixDefinition.RowDefinitions) &&
                CalculateSummary(this.matrixDefinition.ColDefinitions))
            {
                // Empty dimension lists count as allowing summaries, since All is true on an empty
                // sequence.
                return rows.Length;
            }

            return null;
        }

        private static bool CalculateSummary(IEnumerable<AbstractDimension> abstractDimensions) 
        {
            return abstractDimensions.All(t => t.CalculateSummary());
        }
        
        public SummaryCalculator(MatrixDefinition definition)
        {
            matrixDefinition = definition;
        }

        public decimal? Calculate(IEnumerable<decimal> values, DataDimension opposingDimension)
        {
            // Summaries over already calculated values are never produced here.
            return null;
        }
    }
}
