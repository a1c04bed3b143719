/*
 * Calculated-field variant of BooleanFieldFilter that keeps the inherited filtering and replaces
 * only Applies and the factory.
 */
using System.Collections.Generic;
using TorveNor.Design.Flow.Mapping.InputImpl;
using TorveNor.Design.Properties;
using TorveNor.Design.Properties.Attributes;
using TorveNor.Design.Report.Service.Utils;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor;
using TorveNor.Design.Report.Service.FilterFactory;

namespace TorveNor.Design.Report.Service.FilterFactory
{
    public class BooleanFieldCalculatedFilter : BooleanFieldFilter, ICalculatedFilter
    {
        public BooleanFieldCalculatedFilter(ReportFieldData field, BooleanMatchType oper) : base(field, oper) { }

        public BooleanFieldCalculatedFilter() { }

        /// <summary>
        /// Delegates the decision to ReportHelper.HasReportContainsCalculatedField with the
        /// definition and this filter's field.
        /// </summary>
        public override bool Applies(ReportDefinition definition)
        {
            return ReportHelper.HasReportContainsCalculatedField(definition, this.Field);
        }

        /// <summary>
        /// The new modifier hides the base's static factory, so the factory that runs depends on
        /// the type it is called through. This one yields five filters, one per listed operator.
        /// </summary>
        public new static IEnumerable<IReportFilter> CreateFilters(ReportFieldData data)
        {
            yield return new BooleanFieldCalculatedFilter(data, BooleanMatchType.IsFalse);
            yield return new BooleanFieldCalculatedFilter(data, BooleanMatchType.IsNotEmpty);
            yield return new BooleanFieldCalculatedFilter(data, BooleanMatchType.IsEmpty);
            yield return new BooleanFieldCalculatedFilter(data, BooleanMatchType.IsTrue);
            yield return new BooleanFieldCalculatedFilter(data, BooleanMatchType.Equals);
        }
    }
}
