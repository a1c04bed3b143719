/*
 * Supplies Before and After days filters for date fields. GetFilters offers them as candidates for
 * a report's SQL statement. GetCustomFilters offers them for fields contributed by custom data
 * sources among a report's filters. GetFilters skips candidates already present among the current
 * filters, while GetCustomFilters makes no such check.
 */
using TorveNor.Data.ORMapper;
using System.Collections.Generic;
using System.Linq;
using System;
using TorveNor.Design.Report.Service.Utils;

namespace TorveNor.Design.Report.Service.FilterFactory {
    public class DaysFilterFactory : IFilterFactory {
        public IReportFilter[] GetFilters(CompositeSelectStatement compositeSelectStatement, IReportFilter[] currentFilters) {
            if (compositeSelectStatement == null) {
                throw new ArgumentNullException("compositeSelectStatement");
            }

            var filters = new List<IReportFilter>();
            // The fields come from the current filters' available-field list. Only DateTime and
            // nullable DateTime fields produce candidates.
            var fields = ReportHelper.GetAvailableFields(currentFilters, true);

            foreach (var data in fields) {
                foreach (var filter in CreateFilters(data)) {
                    if(CanCreateFilter(data, compositeSelectStatement, currentFilters, filter)) {
                        filters.Add(filter);
                    }
                }
            }

            return filters.ToArray();
        }

        public ICustomFilter[] GetCustomFilters(ReportDefinition def, IReportFilter[] currentFilters) {
            var filters = new List<ICustomFilter>();
            if (def.Filters != null) {
                foreach (var filter in def.Filters) {
                    var dataSource = filter as ICustomReportDataSource;
                    if (dataSource != null && dataSource.ReportFields != null) {
                        foreach (var data in dataSource.ReportFields) {
                            foreach (var newFilter in CreateFilters(data)) {
                                // DaysDateFilter implements ICustomFilter through its base class,
                                // so both created filters pass this check.
                                if (newFilter is ICustomFilter) {
                                    filters.Add(newFilter as ICustomFilter);
                                }
                            }
                        }
                    }
                }
            }

            return filters.ToArray();
        }

        private static bool CanCreateFilter(ReportFieldData field, CompositeSelectStatement statement, IEnumerable<IReportFilter> filters, IReportFilter filter) {
            if (field.DataType == typeof(DateTime) || field.DataType==typeof(DateTime?)) {
                // A candidate is dropped when any current filter is the same by AreFiltersSame.
                // Calling again after adding the result therefore does not duplicate it.
                if(filters.Count(f => ReportFilterFactory.AreFiltersSame(f, filter)) == 0) {
                    return true;
                }
            }
            return false;
        }

        private static IReportFilter[] CreateFilters(ReportFieldData f) {
            if (f.DataType == typeof(DateTime) || f.DataType == typeof(DateTime?)) {
                return new IReportFilter[] { new DaysDateFilter(f, DateTimeRangeMatchType.BeforeDays), new DaysDateFilter(f, DateTimeRangeMatchType.AfterDays) };
            } 
            // Other data types get an empty array rather than null, so callers can iterate over
            // the result without a check.
            return new IReportFilter[0];
        }
    }
}
