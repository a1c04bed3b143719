/*
 * Computes one nullable decimal from a sequence of values, optionally given the opposing
 * dimension.
 */
using System.Collections.Generic;

namespace TorveNor.Design.Report.Matrix
{
    public interface ICalculator
    {
        decimal? Calculate(IEnumerable<decimal> values, DataDimension opposingDimension = null);
    }
}
