/*
 * Calculated-field variant of NumericFieldFilter<T> that inherits the comparison logic and
 * replaces Applies and the factory. The factory also mixes a range filter into the list it yields.
 */
using System.Collections.Generic;
using TorveNor.Data.ORMapper;
using TorveNor.Design.Properties;
using TorveNor.Design.Properties.Attributes;
using TorveNor.Design.Report.Service.Utils;
using TorveNor.ServiceLayer.Services.ContextData;
using TorveNor.Utilities;
using TorveNor.Design.Report.Service.FilterFactory;

namespace TorveNor.Design.Report.Service.FilterFactory
{
    public class NumericFieldCalculatedFilter<T> : NumericFieldFilter<T>, ICalculatedFilter
    {
        public NumericFieldCalculatedFilter(ReportFieldData field, NumericMatchType oper) : base(field, oper) { }

        public NumericFieldCalculatedFilter() { }

        /// <summary>
        /// Delegates the decision to ReportHelper.HasReportContainsCalculatedField with the
        /// definition and this filter's field.
        /// </summary>
        public override bool Applies(ReportDefinition definition)
        {
            return ReportHelper.HasReportContainsCalculatedField(definition, this.Field);
        }

        /// <summary>
        /// Hides the base factory with new, so the type it is called through picks the factory.
        /// Yields nine filters for the same T in this order: eight single-operator filters and one
        /// range filter.
        /// </summary>
        public new static IEnumerable<IReportFilter> CreateFilters(ReportFieldData data)
        {
            yield return new NumericFieldCalculatedFilter<T>(data, NumericMatchType.DoesNotEqual);
            yield return new NumericFieldCalculatedFilter<T>(data, NumericMatchType.Equals);
            yield return new NumericFieldCalculatedFilter<T>(data, NumericMatchType.GreaterThan);
            yield return new NumericFieldCalculatedFilter<T>(data, NumericMatchType.GreaterThanOrEqualTo);
            // The range filter needs no operator and is yielded fifth, between
            // GreaterThanOrEqualTo and IsNotEmpty.
            yield return new NumericRangeCalculatedFilter<T>(data);
            yield return new NumericFieldCalculatedFilter<T>(data, NumericMatchType.IsNotEmpty);
            yield return new NumericFieldCalculatedFilter<T>(data, NumericMatchType.IsEmpty);
            yield return new NumericFieldCalculatedFilter<T>(data, NumericMatchType.LessThan);
            yield return new NumericFieldCalculatedFilter<T>(data, NumericMatchType.LessThanOrEqualTo);
        }
    }
}
