/*
 * Calculated-field variant of DateFieldFilter that inherits the filtering logic and overrides only
 * Applies and the static factory, so these filters are offered for calculated fields.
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
    public class DateFieldCalculatedFilter : DateFieldFilter, ICalculatedFilter
    {
        public DateFieldCalculatedFilter(ReportFieldData field, DateTimeMatchType oper)
            : base(field, oper) { }

        public DateFieldCalculatedFilter() { }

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
        /// Yields eight filters, with the same operators in the same order as
        /// BaseDateTimeFieldFilter.CreateFilters.
        /// </summary>
        public new static IEnumerable<IReportFilter> CreateFilters(ReportFieldData data)
        {
            yield return new DateFieldCalculatedFilter(data, DateTimeMatchType.GreaterThan);
            yield return new DateFieldCalculatedFilter(data, DateTimeMatchType.GreaterThanOrEqualTo);
            yield return new DateFieldCalculatedFilter(data, DateTimeMatchType.LessThan);
            yield return new DateFieldCalculatedFilter(data, DateTimeMatchType.LessThanOrEqualTo);
            yield return new DateFieldCalculatedFilter(data, DateTimeMatchType.IsNotEmpty);
            yield return new DateFieldCalculatedFilter(data, DateTimeMatchType.IsEmpty);
            yield return new DateFieldCalculatedFilter(data, DateTimeMatchType.DoesNotEqual);
            yield return new DateFieldCalculatedFilter(data, DateTimeMatchType.Equals);
        }
    }
}
