/*
 * Calculated-field variant of DateTimeRangeFilter that inherits the range filtering and replaces
 * only Applies and the factory.
 */
using System.Collections.Generic;
using System.Data;
using TorveNor.Data.ORMapper;
using TorveNor.Design.Properties;
using TorveNor.Design.Properties.Attributes;
using TorveNor.Design.Report.Service.Utils;
using TorveNor.ServiceLayer.Services.ContextData;
using TorveNor.Utilities;
using TorveNor.Design.Report.Service.FilterFactory;

namespace TorveNor.Design.Report.Service.FilterFactory
{
    public class DateTimeRangeCalculatedFilter : DateTimeRangeFilter, ICalculatedFilter
    {
        public DateTimeRangeCalculatedFilter(ReportFieldData field, DateTimeRangeMatchType oper) : base(field, oper) { }

        public DateTimeRangeCalculatedFilter() { }

        /// <summary>
        /// Delegates the decision to ReportHelper.HasReportContainsCalculatedField with the
        /// definition and this filter's field.
        /// </summary>
        public override bool Applies(ReportDefinition definition)
        {
            return ReportHelper.HasReportContainsCalculatedField(definition, this.Field);
        }

        /// <summary>
        /// Hides the base factory with new and yields four filters, one per range operator listed.
        /// </summary>
        public new static IEnumerable<IReportFilter> CreateFilters(ReportFieldData data)
        {
            yield return new DateTimeRangeCalculatedFilter(data, DateTimeRangeMatchType.BetweenDay);
            yield return new DateTimeRangeCalculatedFilter(data, DateTimeRangeMatchType.OlderThanTimespan);
            yield return new DateTimeRangeCalculatedFilter(data, DateTimeRangeMatchType.WithinTimespan);
            yield return new DateTimeRangeCalculatedFilter(data, DateTimeRangeMatchType.YoungerThanTimespan);
        }
    }
}
