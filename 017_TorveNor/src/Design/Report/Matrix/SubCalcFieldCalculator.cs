/*
 * The row overload pulls numbers out of the definition's field and hands them to the sequence
 * overload, which does the arithmetic; both branch on the definition's CalculationType. Count is
 * the one type answered from the rows alone.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using TorveNor.Design.Report.SubcalcFields;

namespace TorveNor.Design.Report.Matrix
{
    /// <summary>
    /// Computes a report subtotal over the rows of a cell: the count of the rows, or the sum,
    /// average, minimum, maximum or median of the subtotal's field over the rows that hold a
    /// number in it.
    /// </summary>
    public class SubCalcFieldCalculator : ICalculator
    {
        private readonly SubCalcFieldDefinition definition;

        public SubCalcFieldCalculator(SubCalcFieldDefinition definition)
        {
            this.definition = definition;
        }

        public decimal? Calculate(DataRow[] rows, DataDimension dimension, DataDimension opposingDimension, Output output)
        {
            rows = rows ?? new DataRow[0];
            // Count counts rows, including rows with no number in the field; the sequence overload
            // counts only numbers.
            if (this.definition.CalculationType == CalculationType.Count)
                return rows.Length;

            string fieldName = this.definition.FieldName;
            List<decimal> values = new List<decimal>();
            foreach (DataRow row in rows)
            {
                // An empty field name, a missing column or a null cell skips the row instead of
                // failing.
                if (string.IsNullOrEmpty(fieldName) || !row.Table.Columns.Contains(fieldName) || row.IsNull(fieldName))
                    continue;
                try
                {
                    // Strings are converted with the current culture; exception types other than
                    // the three caught ones still propagate.
                    values.Add(Convert.ToDecimal(row[fieldName]));
                }
                catch (Exception ex) when (ex is FormatException || ex is InvalidCastException || ex is OverflowException)
                {
                    // A cell that holds no number does not take part.
                }
            }
            return this.Calculate(values);
        }

        public decimal? Calculate(IEnumerable<decimal> values, DataDimension opposingDimension = null)
        {
            decimal[] numbers = (values ?? new decimal[0]).ToArray();
            switch (this.definition.CalculationType)
            {
                case CalculationType.Count:
                    return numbers.Length;
                case CalculationType.Sum:
                    // Count and Sum have an answer for an empty list (0), so they are handled
                    // before the empty check; every other type returns null there.
                    return numbers.Sum();
            }

            if (numbers.Length == 0)
                return null;

            switch (this.definition.CalculationType)
            {
                case CalculationType.Average:
                    return numbers.Average();
                case CalculationType.Min:
                    return numbers.Min();
                case CalculationType.Max:
                    return numbers.Max();
                default:
                    // Any other calculation type takes the median. Example: 3, 1, 2, 8 sorts to 1,
                    // 2, 3, 8 with middle 2, so the result is (2 + 3) / 2 = 2.5; for 5, 1, 3 it is
                    // the middle value 3.
                    decimal[] sorted = numbers.OrderBy(n => n).ToArray();
                    int middle = sorted.Length / 2;
                    return sorted.Length % 2 == 1 ? sorted[middle] : (sorted[middle - 1] + sorted[middle]) / 2;
            }
        }
    }
}
