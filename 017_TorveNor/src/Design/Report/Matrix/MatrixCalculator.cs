/*
 * Builds the report matrix by constructing an Output from the definition, data rows and optional
 * intersection limit.
 */
using System.Data;

namespace TorveNor.Design.Report.Matrix
{
    public class MatrixCalculator
    {
        public static Output ComputeMatrix(DataRow[] data, MatrixDefinition matrix, long? maximumIntersections = null)
        {
            return new Output(matrix, data, maximumIntersections);
        }
    }
}
