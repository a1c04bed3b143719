/*
 * Converts filters between three forms: page data filters (AbstractDataFilter subclasses keyed by
 * name), the IDataFilterValue objects they hold (numeric, date range, boolean, string), and report
 * filters (IReportFilter). Values taken from context providers or personalization pairs become
 * data filters through GetDataFilter. Report filters become data filters through
 * GetFromReportFilter. ApplyFilterValues writes stored values back into existing report filters in
 * place. GetReportFilter builds a new report filter from a value's settings alone. The private
 * enum mappers at the end are shared by both directions, and the class holds no state.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using TorveNor.Design.Flow.CoreSteps.Metro;
using TorveNor.Design.Page.Personalization;
using TorveNor.Design.Properties;
using TorveNor.Design.Report;
using TorveNor.Design.Report.Service.FilterFactory;
using TorveNor.ServiceLayer.Services.ContextData;
using TorveNor.Utilities;
using TorveNor.Utilities.Data;

namespace TorveNor.Design.Page.Filters
{
	public static class DataFilterHelper
	{
		/// <summary>
		/// Returns one filter per generated name: a saved filter replaces the generated filter with
		/// the same name, and saved filters with no generated counterpart are dropped. For example,
		/// generated {A, B} and saved {B', C} give {A, B'}. ToDictionary throws if two generated
		/// filters share a name.
		/// </summary>
		public static AbstractDataFilter[] DedupeFilters(AbstractDataFilter[] savedFilters, AbstractDataFilter[] generatedFilters)
		{
			var dictionary = generatedFilters.ToDictionary(t => t.Name);

			foreach (var filter in savedFilters)
			{
				if (dictionary.ContainsKey(filter.Name))
				{
					// The indexer overwrites, so if two saved filters share a name, the later one
					// wins.
					dictionary[filter.Name] = filter;
				}
			}

			return dictionary.Values.ToArray();
		}

		public static AbstractDataFilter[] GetFromContextProviders(IContextProvider[] providers)
		{
			// Only DefinedData items on DefinedDataContextProvider instances whose Value is an
			// IDataFilterValue are considered. GetDataFilter returns null for value types it
			// cannot map, and its results pass through SkipNulls.
			return providers.OfType<DefinedDataContextProvider>().SelectMany(provider
				=> provider.Data.Where(data => data is DefinedData && data.Value is IDataFilterValue)
					.Select(data => GetDataFilter(data.Name, data.Value as IDataFilterValue)))
				.SkipNulls().ToArray();
		}

		public static AbstractDataFilter GetDataFilter(DataPair personalizationData)
		{
			var name = personalizationData.Name;
			// If OutputValue is not an IDataFilterValue, the cast yields null, and the overload
			// below then returns null.
			var filterValue = personalizationData.OutputValue as IDataFilterValue;

			return GetDataFilter(name, filterValue);
		}

		public static bool IsDataFilter(DataPair pair)
		{
			return pair.OutputValue is IDataFilterValue;
		}

		public static DataPair[] GetDataFilters(DataPair[] pairs)
		{
			return pairs.Where(IsDataFilter).ToArray();
		}

		/// <summary>
		/// The value is kept as it is, not copied. All three numeric value shapes map to
		/// NumericDataFilter. A null or unrecognised value matches no test and gives null.
		/// </summary>
		public static AbstractDataFilter GetDataFilter(string name, IDataFilterValue value)
		{
			if (value is NumericField field)
			{
				return new NumericDataFilter {Name = name, NumericRangeValue = field};
			}

			if (value is NumericFields fields)
			{
				return new NumericDataFilter {Name = name, NumericRangeValue = fields};
			}

			if (value is NumericRange range)
			{
				return new NumericDataFilter {Name = name, NumericRangeValue = range};
			}

			if (value is FilterDateRange dateRange)
			{
				return new DateRangeDataFilter {Name = name, Value = dateRange};
			}

			if (value is BooleanMatch match)
			{
				return new BoolDataFilter {Name = name, BooleanMatch = match};
			}

			if (value is StringMatch stringValue)
			{
				return new StringDataFilter {Name = name, StringFilterValue = stringValue};
			}

			return null;
		}

		/// <summary>
		/// Builds an empty filter from a column's CLR type. Numeric types are tested first through
		/// FormatUtilities.IsNumber. Both date types give a DateRangeDataFilter with no value,
		/// whose getter then supplies a new FilterDateRange. Any other type gives null.
		/// </summary>
		public static AbstractDataFilter GetFilterForTypes(string name, Type dataType)
		{
			if (FormatUtilities.IsNumber(dataType))
			{
				return new NumericDataFilter {Name = name, NumericRangeValue = new NumericField()};
			}

			if (dataType == typeof(NumericRange))
			{
				return new NumericDataFilter {Name = name, NumericRangeValue = new NumericRange()};
			}

			if (dataType == typeof(FilterDateRange))
			{
				return new DateRangeDataFilter {Name = name};
			}

			if (dataType == typeof(ReportDateRange))
			{
				return new DateRangeDataFilter {Name = name};
			}

			if (dataType == typeof(bool) || dataType == typeof(bool) || dataType == typeof(BooleanMatch) ||
			    dataType == typeof(BaseBooleanFieldFilter<>))
			{
				return new BoolDataFilter {Name = name};
			}

			if (dataType == typeof(string) || dataType == typeof(string) || dataType == typeof(StringMatch))
			{
				return new StringDataFilter {Name = name};
			}

			return null;
		}

		/// <summary>
		/// Report filters that GetFromReportFilter cannot map are removed, so the result can be
		/// shorter than the input.
		/// </summary>
		public static AbstractDataFilter[] GetFromReportFilters(IEnumerable<IReportFilter> filters)
		{
			return filters.Select(GetFromReportFilter).Where(t => t != null).ToArray();
		}

		public static AbstractDataFilter GetFromReportFilter(IReportFilter filter)
		{
			// The generic cases match only long and double type arguments; numeric filters of any
			// other element type reach default and return null.
			switch (filter)
			{
				case NumericRangeFilter<long> longRangeFilter:
					// The range's lower value goes to Above and ToValue goes to Below, so a 10–20
					// range becomes Above 10, Below 20.
					return new NumericDataFilter
					{
						Name = filter.Name,
						NumericRangeValue = new NumericFields {Above = longRangeFilter.Value, Below = longRangeFilter.ToValue}
					};
				case NumericRangeFilter<double> doubleRangeFilter:
					return new NumericDataFilter
					{
						Name = filter.Name,
						NumericRangeValue =
							new NumericFields {Above = doubleRangeFilter.Value, Below = doubleRangeFilter.ToValue}
					};
				// Strict and inclusive comparisons both collapse to Above or Below. A GreaterThan
				// filter sent through ApplyFilterValue therefore comes back as
				// GreaterThanOrEqualTo.
				case NumericFieldFilter<long> longFilter:
					return new NumericDataFilter
					{
						Name = filter.Name,
						NumericRangeValue = new NumericField
						{
							Value = longFilter.Value,
							MatchType = GetNumericMatchFromReportType(longFilter.Operator)
						}
					};
				case NumericFieldFilter<double> doubleFilter:
					return new NumericDataFilter
					{
						Name = filter.Name,
						NumericRangeValue = new NumericField
						{
							Value = doubleFilter.Value,
							MatchType = GetNumericMatchFromReportType(doubleFilter.Operator)
						}
					};
				// Only the preset kind is carried over; the filter's boundaries are not copied, so
				// FromDate and NumberOfDays keep their defaults.
				case SpecifiedDateFilter dateFilter:
					return new DateRangeDataFilter
					{
						Name = filter.Name,
						Value = new FilterDateRange
						{
							DateRange = new ReportDateRange {DateRange = GetReportDateRangeType(dateFilter.Operator)}
						}
					};
				// Days holds whole days only, so 1 Jan 00:00 to 3 Jan 12:00 gives NumberOfDays 2.
				case DateTimeRangeFilter dateTimeRangeFilter:
					return new DateRangeDataFilter
					{
						Name = filter.Name,
						Value = new FilterDateRange
						{
							DateRange = new ReportDateRange
							{
								DateRange = DateRangeTypes.Custom,
								FromDate = dateTimeRangeFilter.LowerBoundary,
								NumberOfDays = dateTimeRangeFilter.UpperBoundary
									.Subtract(dateTimeRangeFilter.LowerBoundary)
									.Days
							}
						}
					};
				case BaseBooleanFieldFilter<bool> booleanFilter:
					return new BoolDataFilter
					{
						Name = filter.Name,
						BooleanMatch = new BooleanMatch(booleanFilter.Operator)
					};
				case TextFieldFilter stringFilter:
					return new StringDataFilter
					{
						Name = filter.Name,
						StringFilterValue = new StringMatch
						{
							MatchType = stringFilter.Operator,
							SearchString = stringFilter.Value
						}
					};
				default:
					return null;
			}
		}

		/// <summary>
		/// Mutates each report filter in place from the personalization pairs. A filter with no
		/// pair of its name, or with a value type that does not fit its filter type, is left
		/// unchanged.
		/// </summary>
		public static void ApplyFilterValues(IEnumerable<IReportFilter> filters, DataPair[] p12nFilters)
		{
			foreach (var filter in filters)
			{
				ApplyFilterValue(filter, p12nFilters);
			}
		}

		private static void ApplyFilterValue(IReportFilter filter, DataPair[] p12nFilters)
		{
			// The first pair with an equal name (ordinal, case-sensitive) is used. With no match,
			// field is null, no case applies, and the filter is left as it was.
			var field = p12nFilters.FirstOrDefault(p12nFilter => filter.Name == p12nFilter.Name)?.OutputValue;

			// The outer switch picks the stored value's shape and the inner switch picks the
			// filter's type. Any pairing not listed is skipped silently.
			switch (field)
			{
				case NumericField numericField:
					switch (filter)
					{
						case NumericFieldFilter<double> doubleFilter:
							doubleFilter.Operator = GetReportNumericMatchType(numericField.MatchType);
							doubleFilter.Value = numericField.Value;
							break;
						case NumericFieldFilter<long> longFilter:
							longFilter.Operator = GetReportNumericMatchType(numericField.MatchType);
							// The cast to long truncates toward zero, so 3.9 becomes 3.
							longFilter.Value = (long) numericField.Value;
							break;
					}

					break;
				case NumericFields fields:
					switch (filter)
					{
						case NumericRangeFilter<double> doubleRangeFilter:
							doubleRangeFilter.Value = fields.Above;
							doubleRangeFilter.ToValue = fields.Below;
							break;
						case NumericRangeFilter<long> longRangeFilter:
							// Both bounds are truncated the same way: Above 1.5 and Below 9.9
							// become 1 and 9.
							longRangeFilter.Value = (long) fields.Above;
							longRangeFilter.ToValue = (long) fields.Below;
							break;
					}

					break;
				// NumericRange is applied as one value with a match type, just like NumericField,
				// not as two bounds.
				case NumericRange numericRange:
					switch (filter)
					{
						case NumericFieldFilter<double> doubleFilter:
							doubleFilter.Operator = GetReportNumericMatchType(numericRange.MatchType);
							doubleFilter.Value = numericRange.Value;
							break;
						case NumericFieldFilter<long> longFilter:
							longFilter.Operator = GetReportNumericMatchType(numericRange.MatchType);
							longFilter.Value = (long) numericRange.Value;
							break;
					}

					break;
				// When DateRange is null this pattern fails and no later case matches, so the
				// filter is not touched.
				case FilterDateRange dateRange when dateRange.DateRange != null:
					var from = dateRange.DateRange.FromDate;
					// The upper bound is FromDate plus NumberOfDays; for example, 1 Mar plus 7
					// gives 8 Mar.
					var to = dateRange.DateRange.FromDate.AddDays(dateRange.DateRange.NumberOfDays);

					switch (filter)
					{
						case SpecifiedDateFilter specifiedDateFilter:
							var type = GetSpecifiedDateType(dateRange.DateRange.DateRange);
							// A preset with no SpecifiedDateType, such as None, leaves the
							// operator and both boundaries unchanged.
							if (type != null)
							{
								specifiedDateFilter.Operator = type.Value;
								specifiedDateFilter.LowerBoundary = from;
								specifiedDateFilter.UpperBoundary = to;
							}

							break;
						case DateTimeRangeFilter dateTimeRangeFilter:
							// The operator is set to BetweenDay whatever preset was stored.
							dateTimeRangeFilter.Operator = DateTimeRangeMatchType.BetweenDay;
							dateTimeRangeFilter.LowerBoundary = from;
							dateTimeRangeFilter.UpperBoundary = to;
							break;
					}

					break;
				case BooleanMatch booleanMatch:
					var matchType = booleanMatch.GetMatchType();
					switch (filter)
					{
						case NullableBooleanFieldFilter nullableBoolFilter:
							nullableBoolFilter.Operator = matchType;
							break;
						case BaseBooleanFieldFilter<bool> boolFilter:
							boolFilter.Operator = matchType;
							break;
					}

					break;
				case StringMatch stringMatch:
					switch (filter)
					{
						case TextFieldFilter stringFilter:
							stringFilter.Operator = stringMatch.MatchType;
							stringFilter.Value = stringMatch.SearchString;
							break;
					}

					break;
			}
		}

		/// <summary>
		/// Only the name and operator kind are set here, never the filter values; ApplyFilterValue
		/// supplies those. Numeric filters are always the double variants, and
		/// NoFilterValueAllowsAllData is set on all of them except the two date filters.
		/// </summary>
		public static IReportFilter GetReportFilter(string name, IDataFilterValue value)
		{
			if (value is NumericField field)
			{
				return new NumericFieldFilter<double>
				{
					Name = name,
					Operator = GetReportNumericMatchType(field.MatchType),
					NoFilterValueAllowsAllData = true
				};
			}

			if (value is NumericRange range)
			{
				return new NumericFieldFilter<double>
				{
					Name = name,
					Operator = GetReportNumericMatchType(range.MatchType),
					NoFilterValueAllowsAllData = true
				};
			}

			if (value is NumericFields)
			{
				return new NumericRangeFilter<double>
				{
					Name = name,
					NoFilterValueAllowsAllData = true
				};
			}

			if (value is FilterDateRange dateRange && dateRange.DateRange != null)
			{
				// Custom and quarter presets become an explicit day range with computed bounds.
				// Other presets become a SpecifiedDateFilter. A preset with no mapping, or a null
				// DateRange, reaches the final return null.
				if (dateRange.DateRange.DateRange == DateRangeTypes.Custom ||
				    dateRange.DateRange.DateRange == DateRangeTypes.LastQuarter ||
				    dateRange.DateRange.DateRange == DateRangeTypes.NextQuarter ||
				    dateRange.DateRange.DateRange == DateRangeTypes.ThisQuarter)
				{
					return new DateTimeRangeFilter
					{
						Name = name,
						IncludeSelectedDays = true,
						LowerBoundary = dateRange.DateRange.FromDate,
						UpperBoundary = dateRange.DateRange.FromDate.AddDays(dateRange.DateRange.NumberOfDays)
					};
				}

				var type = GetSpecifiedDateType(dateRange.DateRange.DateRange);
				if (type != null)
				{
					return new SpecifiedDateFilter
					{
						Name = name,
						Operator = type.Value
					};
				}
			}

			if (value is BooleanMatch match)
			{
				var type = match.GetMatchType();
				// IncludeNulls chooses the nullable variant; both variants get the same operator.
				if (match.IncludeNulls)
				{
					return new NullableBooleanFieldFilter
					{
						Name = name,
						NoFilterValueAllowsAllData = true,
						Operator = type
					};
				}

				return new BooleanFieldFilter
				{
					Name = name,
					NoFilterValueAllowsAllData = true,
					Operator = type
				};
			}

			if (value is StringMatch stringValue)
			{
				return new TextFieldFilter
				{
					Name = name,
					NoFilterValueAllowsAllData = true,
					Operator = stringValue.MatchType
				};
			}

			return null;
		}

		/// <summary>
		/// Between, and any value not listed, maps to InRange.
		/// </summary>
		private static NumericMatchType GetReportNumericMatchType(NumericRangeType rangeType)
		{
			switch (rangeType)
			{
				case NumericRangeType.Above:
					return NumericMatchType.GreaterThanOrEqualTo;
				case NumericRangeType.Below:
					return NumericMatchType.LessThanOrEqualTo;
				case NumericRangeType.Equals:
					return NumericMatchType.Equals;
				default:
					return NumericMatchType.InRange;
			}
		}

		/// <summary>
		/// Match types not listed fall back to Above.
		/// </summary>
		private static NumericRangeType GetNumericMatchFromReportType(NumericMatchType rangeType)
		{
			switch (rangeType)
			{
				case NumericMatchType.GreaterThan:
				case NumericMatchType.GreaterThanOrEqualTo:
					return NumericRangeType.Above;
				case NumericMatchType.LessThan:
				case NumericMatchType.LessThanOrEqualTo:
					return NumericRangeType.Below;
				case NumericMatchType.Equals:
					return NumericRangeType.Equals;
				case NumericMatchType.InRange:
					return NumericRangeType.Between;
				default:
					return NumericRangeType.Above;
			}
		}

		/// <summary>
		/// Range maps to Custom; anything else maps to None.
		/// </summary>
		private static DateRangeTypes GetReportDateRangeType(SpecifiedDateType dateType)
		{
			switch (dateType)
			{
				case SpecifiedDateType.Today:
					return DateRangeTypes.Today;
				case SpecifiedDateType.LastWeek:
					return DateRangeTypes.LastWeek;
				case SpecifiedDateType.ThisWeek:
					return DateRangeTypes.ThisWeek;
				case SpecifiedDateType.NextWeek:
					return DateRangeTypes.NextWeek;
				case SpecifiedDateType.LastMonth:
					return DateRangeTypes.LastMonth;
				case SpecifiedDateType.ThisMonth:
					return DateRangeTypes.ThisMonth;
				case SpecifiedDateType.NextMonth:
					return DateRangeTypes.NextMonth;
				case SpecifiedDateType.LastYear:
					return DateRangeTypes.LastYear;
				case SpecifiedDateType.ThisYear:
					return DateRangeTypes.ThisYear;
				case SpecifiedDateType.NextYear:
					return DateRangeTypes.NextYear;
				case SpecifiedDateType.Range:
					return DateRangeTypes.Custom;
				default:
					return DateRangeTypes.None;
			}
		}

		private static SpecifiedDateType? GetSpecifiedDateType(DateRangeTypes dateRangeType)
		{
			switch (dateRangeType)
			{
				case DateRangeTypes.Today:
					return SpecifiedDateType.Today;
				case DateRangeTypes.LastWeek:
					return SpecifiedDateType.LastWeek;
				case DateRangeTypes.ThisWeek:
					return SpecifiedDateType.ThisWeek;
				case DateRangeTypes.NextWeek:
					return SpecifiedDateType.NextWeek;
				case DateRangeTypes.LastMonth:
					return SpecifiedDateType.LastMonth;
				case DateRangeTypes.ThisMonth:
					return SpecifiedDateType.ThisMonth;
				case DateRangeTypes.NextMonth:
					return SpecifiedDateType.NextMonth;
				case DateRangeTypes.LastYear:
					return SpecifiedDateType.LastYear;
				case DateRangeTypes.ThisYear:
					return SpecifiedDateType.ThisYear;
				case DateRangeTypes.NextYear:
					return SpecifiedDateType.NextYear;
				case DateRangeTypes.Custom:
				// All three quarter presets collapse into Range, so the specific quarter cannot be
				// recovered from the result.
				case DateRangeTypes.ThisQuarter:
				case DateRangeTypes.LastQuarter:
				case DateRangeTypes.NextQuarter:
					return SpecifiedDateType.Range;
				default:
					return null;
			}
		}
	}
}
