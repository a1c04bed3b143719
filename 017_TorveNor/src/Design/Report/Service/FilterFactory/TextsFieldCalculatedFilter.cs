/*
 * Calculated-field variant of TextsFieldFilter, created by
 * TextFieldCalculatedFilter.CreateFilters.
 */
using TorveNor.Design.Properties;
using TorveNor.Design.Properties.Attributes;
using TorveNor.Design.Report.Service.Utils;
using TorveNor.Utilities;

namespace TorveNor.Design.Report.Service.FilterFactory
{
    public class TextsFieldCalculatedFilter : TextsFieldFilter, ICalculatedFilter
    {
        public TextsFieldCalculatedFilter(ReportFieldData field, StringMatchType oper) : base(field, oper) { }

        public TextsFieldCalculatedFilter() { }

        /// <summary>
        /// Delegates the decision to ReportHelper.HasReportContainsCalculatedField with the
        /// definition and this field.
        /// </summary>
        public override bool Applies(ReportDefinition definition)
        {
            return ReportHelper.HasReportContainsCalculatedField(definition, this.Field);
        }
    }
}
