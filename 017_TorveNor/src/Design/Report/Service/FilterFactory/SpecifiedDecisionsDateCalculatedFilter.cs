/*
 * Calculated-field variant of SpecifiedDecisionsDateFilter that takes the same SpecifiedDateType
 * periods as SpecifiedDateCalculatedFilter. It inherits the filtering and replaces only Applies
 * and the static factory, so these filters are offered for calculated fields.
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
    public class SpecifiedDecisionsDateCalculatedFilter : SpecifiedDecisionsDateFilter, ICalculatedFilter
    {
        public SpecifiedDecisionsDateCalculatedFilter(ReportFieldData field, SpecifiedDateType oper) : base(field, oper) { }

        public SpecifiedDecisionsDateCalculatedFilter() { }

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
            yield return new SpecifiedDecisionsDateCalculatedFilter(data, SpecifiedDateType.Today);
            yield return new SpecifiedDecisionsDateCalculatedFilter(data, SpecifiedDateType.Tomorrow);
            yield return new SpecifiedDecisionsDateCalculatedFilter(data, SpecifiedDateType.Yesterday);
            yield return new SpecifiedDecisionsDateCalculatedFilter(data, SpecifiedDateType.LastWeek);
            yield return new SpecifiedDecisionsDateCalculatedFilter(data, SpecifiedDateType.ThisWeek);
            yield return new SpecifiedDecisionsDateCalculatedFilter(data, SpecifiedDateType.NextWeek);
            yield return new SpecifiedDecisionsDateCalculatedFilter(data, SpecifiedDateType.LastMonth);
            yield return new SpecifiedDecisionsDateCalculatedFilter(data, SpecifiedDateType.ThisMonth);
            yield return new SpecifiedDecisionsDateCalculatedFilter(data, SpecifiedDateType.NextMonth);
            yield return new SpecifiedDecisionsDateCalculatedFilter(data, SpecifiedDateType.LastYear);
            yield return new SpecifiedDecisionsDateCalculatedFilter(data, SpecifiedDateType.ThisYear);
            yield return new SpecifiedDecisionsDateCalculatedFilter(data, SpecifiedDateType.NextYear);
        }
    }
}
