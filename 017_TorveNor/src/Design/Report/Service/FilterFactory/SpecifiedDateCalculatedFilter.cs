/*
 * Calculated-field variant of SpecifiedDateFilter, whose operators name relative periods such as
 * today, this week or next year. It inherits the filtering and replaces only Applies and the
 * static factory, so these filters are offered for calculated fields.
 */
using System.Collections.Generic;
using System.Data;
using TorveNor.Design.Flow.Mapping.InputImpl;
using TorveNor.Design.Properties;
using TorveNor.Design.Properties.Attributes;
using TorveNor.Design.Report.Service.Utils;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Utilities;
using TorveNor.Design.Report.Service.FilterFactory;

namespace TorveNor.Design.Report.Service.FilterFactory
{
    public class SpecifiedDateCalculatedFilter : SpecifiedDateFilter, ICalculatedFilter
    {
        public SpecifiedDateCalculatedFilter(ReportFieldData field, SpecifiedDateType oper) : base(field, oper) { }

        public SpecifiedDateCalculatedFilter() { }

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
        /// Yields twelve filters: today, tomorrow and yesterday, then last, this and next for the
        /// week, the month and the year, in that order.
        /// </summary>
        public new static IEnumerable<IReportFilter> CreateFilters(ReportFieldData data)
        {
            yield return new SpecifiedDateCalculatedFilter(data, SpecifiedDateType.Today);
            yield return new SpecifiedDateCalculatedFilter(data, SpecifiedDateType.Tomorrow);
            yield return new SpecifiedDateCalculatedFilter(data, SpecifiedDateType.Yesterday);
            yield return new SpecifiedDateCalculatedFilter(data, SpecifiedDateType.LastWeek);
            yield return new SpecifiedDateCalculatedFilter(data, SpecifiedDateType.ThisWeek);
            yield return new SpecifiedDateCalculatedFilter(data, SpecifiedDateType.NextWeek);
            yield return new SpecifiedDateCalculatedFilter(data, SpecifiedDateType.LastMonth);
            yield return new SpecifiedDateCalculatedFilter(data, SpecifiedDateType.ThisMonth);
            yield return new SpecifiedDateCalculatedFilter(data, SpecifiedDateType.NextMonth);
            yield return new SpecifiedDateCalculatedFilter(data, SpecifiedDateType.LastYear);
            yield return new SpecifiedDateCalculatedFilter(data, SpecifiedDateType.ThisYear);
            yield return new SpecifiedDateCalculatedFilter(data, SpecifiedDateType.NextYear);
        }
    }
}
