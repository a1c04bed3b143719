/*
 * Uses the number of row and column dimensions in a MatrixDefinition to decide whether it can feed
 * a chart, and which single dimension drives it.
 */
using TorveNor.Design.Report.Matrix;

namespace TorveNor.Utilities.Data
{
    public static class MatrixUtilities
    {
        public static bool CanUseMatrixInCharts(MatrixDefinition definition)
        {
            // && binds tighter than ||, so this means one row dimension with 0 to 2 column
            // dimensions, or the reverse. One row and two columns passes; two and two fails.
            return definition.RowDefinitions.Length == 1 && definition.ColDefinitions.Length < 3
                || definition.ColDefinitions.Length == 1 && definition.RowDefinitions.Length < 3;
        }

        public static bool CanUseMatrixInSingleSeriesChart(MatrixDefinition definition)
        {
            // True only for exactly one dimension in total, on either axis.
            return definition.RowDefinitions.Length == 1 && definition.ColDefinitions.Length == 0
                   || definition.RowDefinitions.Length == 0 && definition.ColDefinitions.Length == 1;
        }

        public static AbstractDimension GetControlDimension(MatrixDefinition definition)
        {
            // Rows win when both axes have exactly one dimension. When neither axis has exactly
            // one, null is returned.
            if (definition.RowDefinitions.Length == 1)
            {
                return definition.RowDefinitions[0];
            }
            else if(definition.ColDefinitions.Length == 1)
            {
                return definition.ColDefinitions[0];
            }

            return null;
        }
    }
}
