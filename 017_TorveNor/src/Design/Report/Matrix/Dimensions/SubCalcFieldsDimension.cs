using System.Collections.Generic;
using System.Data;
using System.Linq;
using TorveNor.Design.Report.SubcalcFields;

namespace TorveNor.Design.Report.Matrix.Dimensions
{
    /// <summary>
    /// The column axis of a report's aggregation: one summary entry per subtotal, named by the
    /// subtotal's output name and computed by its calculation. Used only to aggregate grouped
    /// reports; it fits no field, so the designer does not offer it for one.
    /// </summary>
    [DimensionTypeRestriction(typeof(SubCalcFieldDefinition))]
    internal class SubCalcFieldsDimension : AbstractDimension
    {
        private readonly SubCalcFieldDefinition[] subTotals;

        public SubCalcFieldsDimension() : this(null)
        {
        }

        public SubCalcFieldsDimension(SubCalcFieldDefinition[] subTotals)
        {
            this.subTotals = subTotals ?? new SubCalcFieldDefinition[0];
            this.DimensionTypeName = "Subtotals";
        }

        public override List<DataDimension> ProcessDimension(DataDimension dataParent, DataRow[] fromRows)
        {
            return this.subTotals
                .Where(s => s != null)
                .Select(s => new DataDimension(this.Id, s.OutputName, fromRows, dataParent, null, new SubCalcFieldCalculator(s), DataDimensionType.Summary, s.Format))
                .ToList();
        }

        public override string[] GetResultSetFields()
        {
            return this.subTotals.Where(s => s != null && !string.IsNullOrEmpty(s.FieldName)).Select(s => s.FieldName).ToArray();
        }
    }
}
