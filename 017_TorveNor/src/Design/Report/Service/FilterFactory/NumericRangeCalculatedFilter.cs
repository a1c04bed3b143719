/*
 * Calculated-field variant of NumericRangeFilter<T>, created by
 * NumericFieldCalculatedFilter.CreateFilters.
 */
using TorveNor.Data.ORMapper;
using TorveNor.Design.Properties;
using TorveNor.Design.Properties.Attributes;
using TorveNor.Design.Report.Service.Utils;
using TorveNor.ServiceLayer.Services.ContextData;
using TorveNor.Utilities;
using TorveNor.Design.Report.Service.FilterFactory;

namespace TorveNor.Design.Report.Service.FilterFactory
{
    public class NumericRangeCalculatedFilter<T> : NumericRangeFilter<T>, ICalculatedFilter
    {
        public NumericRangeCalculatedFilter(ReportFieldData field) : base(field) { }

        public NumericRangeCalculatedFilter() { }

        /// <summary>
        /// Delegates the decision to ReportHelper.HasReportContainsCalculatedField with the
        /// definition and this filter's field.
        /// </summary>
        public override bool Applies(ReportDefinition definition)
        {
            return ReportHelper.HasReportContainsCalculatedField(definition, this.Field);
        }
    }
}
