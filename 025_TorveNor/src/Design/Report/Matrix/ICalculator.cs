/*
 * Reduces a decimal sequence to one nullable decimal, optionally using an opposing DataDimension.
 */
using System;
using System.Collections.Generic;

namespace TorveNor.Design.Report.Matrix
{
    public interface ICalculator
    {
        Decimal? Calculate(IEnumerable<decimal> values, DataDimension opposingDimension = null);
    }
}
