/*
 * Calculated-field variant of TextFieldFilter that inherits the string matching and replaces
 * Applies and the factory. The factory also yields multi-value filters of type
 * TextsFieldCalculatedFilter.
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
    public class TextFieldCalculatedFilter : TextFieldFilter, ICalculatedFilter
    {
        public TextFieldCalculatedFilter(ReportFieldData field, StringMatchType oper) : base(field, oper) { }

        public TextFieldCalculatedFilter() { }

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
        /// Yields twelve filters: ten single-text filters and two multi-value ones, so Equals and
        /// DoesNotEqual each appear twice, once for each type.
        /// </summary>
        public new static IEnumerable<IReportFilter> CreateFilters(ReportFieldData data)
        {
            yield return new TextFieldCalculatedFilter(data, StringMatchType.DoesNotEqual);
            yield return new TextFieldCalculatedFilter(data, StringMatchType.Contains);
            yield return new TextFieldCalculatedFilter(data, StringMatchType.EndsWith);
            yield return new TextFieldCalculatedFilter(data, StringMatchType.Equals);
            yield return new TextFieldCalculatedFilter(data, StringMatchType.IsNotEmpty);
            yield return new TextFieldCalculatedFilter(data, StringMatchType.IsEmpty);
            yield return new TextFieldCalculatedFilter(data, StringMatchType.StartsWith);
            // The multi-value filters are yielded in the middle, between StartsWith and
            // DoesNotContain.
            yield return new TextsFieldCalculatedFilter(data, StringMatchType.Equals);
            yield return new TextsFieldCalculatedFilter(data, StringMatchType.DoesNotEqual);
            yield return new TextFieldCalculatedFilter(data, StringMatchType.DoesNotContain);
            yield return new TextFieldCalculatedFilter(data, StringMatchType.DoesNotEndWith);
            yield return new TextFieldCalculatedFilter(data, StringMatchType.DoesNotStartWith);
        }
    }
}
