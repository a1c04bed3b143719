/*
 * Filters report rows by running a configured rule on each one. IncludeRow hands the row to
 * RunRuleFilter, which maps the rule's input bindings to that row's field values, runs the rule,
 * and keeps the row only when the rule returns boolean true. The RuleFilterRule needs the report
 * definition before its bindings are read, because that supplies the field names a binding may
 * use. IncludeRow and the Rule getter attach it when it is absent, and the Rule setter always
 * does. A null rule, or a rule that throws, leaves the row in.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.Linq;
using TorveNor.ServiceLayer.Services.ContextData;
using TorveNor.Design.Flow;
using TorveNor.Design.Report;
using TorveNor.Design.Properties.Attributes;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Properties;
using TorveNor.Design.Report.Service.Utils;

namespace TorveNor.Services.Core.ReportService.CustomReportFilters
{
    [Writable]
    [AutoRegisterReportElement("Rule Filter")]
    public class RuleFilter : AbstractCustomFilter, INotifyPropertyChanged
    {
        private static Log log = new Log(typeof(RuleFilter));

        [WritableValue]
        private RuleFilterRule rule;

        public override bool Applies(ReportDefinition definition)
        {
            // The filter is usable only once the definition has at least one filter that is also a
            // data source.
            return definition != null && definition.Filters != null
                && definition.Filters.OfType<IReportDataSource>().Any();
        }

        public override bool IncludeRow(DataRow row)
        {
            // The report is attached before RunRuleFilter reads RuleInputBindings, because that
            // getter fills AvailableFields from the report's columns.
            if (rule != null && rule.ReportDefinition == null)
                rule.ReportDefinition = Report;

            return RunRuleFilter(this.rule, row);
        }

        [PropertyClassification(20, "Rule", "Filter Rule")]
        public RuleFilterRule Rule
        {
            get
            {
                if (rule != null && rule.ReportDefinition == null)
                    rule.ReportDefinition = Report;
                return rule;
            }
            set
            {
                rule = value;
                if (rule != null)
                {
                    // The setter always overwrites the rule's definition with this filter's
                    // Report. The getter, by contrast, fills it only when it is empty.
                    rule.ReportDefinition = Report;
                }
                OnPropertyChanged("Rule");
            }
        }

        #region INotifyPropertyChanged

        public event PropertyChangedEventHandler PropertyChanged;

        public void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }

        #endregion INotifyPropertyChanged

        #region Shared Methods

        internal static bool RunRuleFilter(RuleFilterRule rule, DataRow dataRow)
        {
            // This starts as true, so a null rule, or a rule that throws, keeps the row.
            bool result = true;
            var data = new System.Collections.Generic.List<DataPair>();
            if (rule != null)
            {
                foreach (var binding in rule.RuleInputBindings ?? new ReportRuleColorBinding[0])
                {
                    // A binding whose field is not among the report's columns is skipped. So with
                    // no report definition every binding is dropped and the rule runs with no
                    // inputs.
                    if (
                        binding == null ||
                        String.IsNullOrWhiteSpace(binding.InputName) ||
                        !(binding.AvailableFields ?? new string[0]).Contains(binding.FieldName)) continue;
                    DataPair pair = ReportHelper.BuildDataPairForValue(dataRow, binding.FieldName, binding.InputName,
                        null);
                    data.Add(pair);
                }

                try
                {
                    object ret = RuleEngine.RunRule(rule.RuleId, data.ToArray());
                    // Only a boxed bool true keeps the row; false, null or a value of any other
                    // type excludes it.
                    result = (ret is bool && (bool)ret) ? true : false;
                }
                catch (Exception ex)
                {
                    // After logging, result is still true, so a failing rule keeps every row it is
                    // run on.
                    log.Error(ex, $"Rule {rule.RuleId} has returned an error. RuleFilter rule is ignored.");
                }
            }
            return result;
        }

        #endregion
    }
}
