/*
 * Computes a nullable decimal, either from rows and dimensions with an Output, or from plain
 * values. In the second case the opposing dimension defaults to null.
 */
using TorveNor;
using System.Data;
using System.Collections;
using System.Collections.Generic;

namespace TorveNor.Design.Report.Matrix
{
    public interface ICalculator
    {
        decimal? Calculate(DataRow[] rows, DataDimension dimension, DataDimension opposingDimension, Output output);
        decimal? Calculate(IEnumerable<decimal> values, DataDimension opposingDimension = null);
    }
}
