/*
 * Calculated-field variant of DateTimeFieldFilter that keeps the inherited filtering and replaces
 * only Applies and the static factory that lists its operators.
 */
using System.Collections.Generic;
using TorveNor.Design.Flow.Mapping.InputImpl;
using TorveNor.Design.Properties;
using TorveNor.Design.Properties.Attributes;
using TorveNor.Design.Report.Service.Utils;
using TorveNor.Utilities;
using TorveNor.Design.Report.Service.FilterFactory;

namespace TorveNor.Design.Report.Service.FilterFactory
{
    public class DateTimeFieldCalculatedFilter : DateTimeFieldFilter, ICalculatedFilter
    {
        public DateTimeFieldCalculatedFilter(ReportFieldData field, DateTimeMatchType oper)
            : base(field, oper) { }

        public DateTimeFieldCalculatedFilter() { }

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
        /// Yields eight filters with the same operators and order as
        /// BaseDateTimeFieldFilter.CreateFilters.
        /// </summary>
        public new static IEnumerable<IReportFilter> CreateFilters(ReportFieldData data)
        {
            yield return new DateTimeFieldCalculatedFilter(data, DateTimeMatchType.GreaterThan);
            yield return new DateTimeFieldCalculatedFilter(data, DateTimeMatchType.GreaterThanOrEqualTo);
            yield return new DateTimeFieldCalculatedFilter(data, DateTimeMatchType.LessThan);
            yield return new DateTimeFieldCalculatedFilter(data, DateTimeMatchType.LessThanOrEqualTo);
            yield return new DateTimeFieldCalculatedFilter(data, DateTimeMatchType.IsNotEmpty);
            yield return new DateTimeFieldCalculatedFilter(data, DateTimeMatchType.IsEmpty);
            yield return new DateTimeFieldCalculatedFilter(data, DateTimeMatchType.DoesNotEqual);
            yield return new DateTimeFieldCalculatedFilter(data, DateTimeMatchType.Equals);
        }
    }
}
