using System;
using System.Collections.Generic;
using System.Linq;
using TorveNor.Data.DataTypes;
using TorveNor.Data.ORMapper;
using TorveNor.Design.Report.Service.Utils;
using TorveNor.ServiceLayer.Services.ConfigurationStorage;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Utilities;

namespace TorveNor.Design.Report.Service.FilterFactory
{
    /// <summary>
    /// The common report filter factory ("Report Filter Factory" in the toolbox): it offers the
    /// field filters of every available field of the report's data sources by the field's type
    /// (text, guid, yes/no, number, date and time, date). It also finds the filters of all
    /// registered report element factories for the report designer, and decides when two filters
    /// are the same filter.
    /// </summary>
    public class ReportFilterFactory : IFilterFactory
    {
        private static readonly Log log = new Log("ReportFilterFactory");

        private static readonly Type[] NumericTypes = new Type[]
        {
            typeof(byte), typeof(short), typeof(int), typeof(long), typeof(float), typeof(double), typeof(decimal)
        };

        /// <summary>
        /// Two filters are the same when they are one object, or of one type and (for field
        /// filters) on the same field with the same operator, else with the same id and name.
        /// </summary>
        public static bool AreFiltersSame(IReportFilter first, IReportFilter second)
        {
            if (ReferenceEquals(first, second))
                return true;
            if (first == null || second == null)
                return false;
            if (first.GetType() != second.GetType())
                return false;

            GenericFieldFilter fieldFilter = first as GenericFieldFilter;
            if (fieldFilter != null)
                return fieldFilter.FilterEquals(second);

            return string.Equals(first.ID, second.ID) && string.Equals(first.Name, second.Name);
        }

        /// <summary>
        /// The filters all registered report element factories offer for the report (the SQL
        /// filters for the statement and the filters of custom data sources), each once and none
        /// that the report already has. A factory that fails is logged and skipped.
        /// </summary>
        public static IReportFilter[] GetFiltersFromRegisteredFactories(ReportDefinition report, CompositeSelectStatement statement, IReportFilter[] currentFilters)
        {
            IReportFilter[] current = currentFilters ?? new IReportFilter[0];
            List<IReportFilter> result = new List<IReportFilter>();

            foreach (IFilterFactory factory in GetRegisteredFactories())
            {
                try
                {
                    IEnumerable<IReportFilter> offered = statement != null
                        ? (factory.GetFilters(statement, current) ?? new IReportFilter[0])
                        : new IReportFilter[0];
                    if (report != null)
                        offered = offered.Concat(factory.GetCustomFilters(report, current) ?? new ICustomFilter[0]);

                    foreach (IReportFilter filter in offered)
                    {
                        if (filter == null)
                            continue;
                        if (current.Any(f => AreFiltersSame(f, filter)) || result.Any(f => AreFiltersSame(f, filter)))
                            continue;
                        result.Add(filter);
                    }
                }
                catch (Exception ex)
                {
                    log.Error(ex, string.Format("Report filter factory {0} failed", factory.GetType().FullName));
                }
            }
            return result.ToArray();
        }

        /// <summary>
        /// The factories registered as report element factories; this factory is always among
        /// them.
        /// </summary>
        private static IEnumerable<IFilterFactory> GetRegisteredFactories()
        {
            List<IFilterFactory> factories = new List<IFilterFactory>();
            ElementRegistration[] registrations = ConfigurationStorageService.Instance
                .FindConfigurations(new SystemUserContext(), new[] { ElementType.ReportElementFactory }) ?? new ElementRegistration[0];

            foreach (ElementRegistration registration in registrations)
            {
                if (string.IsNullOrEmpty(registration?.ClassName))
                    continue;
                Type type = TypeUtilities.FindTypeByFullName(registration.ClassName, false);
                if (type == null || !typeof(IFilterFactory).IsAssignableFrom(type) || type.IsAbstract)
                    continue;
                if (factories.Any(f => f.GetType() == type))
                    continue;
                try
                {
                    factories.Add((IFilterFactory)Activator.CreateInstance(type, true));
                }
                catch (Exception ex)
                {
                    log.Error(ex, string.Format("Report filter factory {0} could not be created", type.FullName));
                }
            }

            if (!factories.Any(f => f is ReportFilterFactory))
                factories.Insert(0, new ReportFilterFactory());
            return factories;
        }

        /// <summary>
        /// The field filters of the fields the report's current filters (data sources) make
        /// available, except those it already has.
        /// </summary>
        public IReportFilter[] GetFilters(CompositeSelectStatement compositeSelectStatement, IReportFilter[] currentFilters)
        {
            if (compositeSelectStatement == null)
                throw new ArgumentNullException("compositeSelectStatement");

            IReportFilter[] current = currentFilters ?? new IReportFilter[0];
            List<IReportFilter> filters = new List<IReportFilter>();
            foreach (ReportFieldDataInfo field in ReportHelper.GetAvailableFields(current, true))
            {
                foreach (IReportFilter filter in CreateFilters(field))
                {
                    if (!current.Any(f => AreFiltersSame(f, filter)))
                        filters.Add(filter);
                }
            }
            return filters.ToArray();
        }

        /// <summary>
        /// The in-memory filters of the fields of the report's custom data sources.
        /// </summary>
        public ICustomFilter[] GetCustomFilters(ReportDefinition def, IReportFilter[] currentFilters)
        {
            List<ICustomFilter> filters = new List<ICustomFilter>();
            if (def?.Filters == null)
                return filters.ToArray();

            foreach (ICustomReportDataSource dataSource in def.Filters.OfType<ICustomReportDataSource>())
            {
                if (dataSource.ReportFields == null)
                    continue;
                foreach (ReportFieldData field in dataSource.ReportFields)
                {
                    filters.AddRange(CreateFilters(field).OfType<ICustomFilter>());
                }
            }
            return filters.ToArray();
        }

        /// <summary>
        /// The field filters for a field by its data type; none for types without filters.
        /// </summary>
        public static IEnumerable<IReportFilter> CreateFilters(ReportFieldData field)
        {
            if (field?.DataType == null)
                return new IReportFilter[0];

            Type type = field.DataType;
            Type underlying = Nullable.GetUnderlyingType(type) ?? type;

            if (type == typeof(string))
                return TextFieldFilter.CreateFilters(field);
            if (underlying == typeof(Guid))
                return GuidFieldFilter.CreateFilters(field);
            if (type == typeof(bool))
                return BaseBooleanFieldFilter<bool>.CreateFilters(field);
            if (type == typeof(bool?))
                return BaseBooleanFieldFilter<bool?>.CreateFilters(field);
            if (type == typeof(DateTime))
                return BaseDateTimeFieldFilter<DateTime>.CreateFilters(field).Concat(SpecifiedDateFilter.CreateFilters(field));
            if (type == typeof(DateTime?))
                return BaseDateTimeFieldFilter<DateTime?>.CreateFilters(field).Concat(SpecifiedDateFilter.CreateFilters(field));
            if (type == typeof(Date))
                return DateFieldFilter.CreateFilters(field).Concat(SpecifiedDecisionsDateFilter.CreateFilters(field));
            if (NumericTypes.Contains(underlying))
            {
                Type filterType = typeof(NumericFieldFilter<>).MakeGenericType(type);
                object created = filterType.GetMethod("CreateFilters", new[] { typeof(ReportFieldData) })?.Invoke(null, new object[] { field });
                return (created as IEnumerable<IReportFilter>) ?? new IReportFilter[0];
            }
            return new IReportFilter[0];
        }
    }
}
