/*
 * Restricts a report query to rows whose calendar dates fall in the inclusive window from
 * StartDate to EndDate for any of a set of calendar providers. Apply builds one range per provider
 * and joins them with OR, so a row is kept if it matches any provider. That group is added to the
 * statement's top-level where conditions.
 */
using System;
using System.Collections.Generic;
using TorveNor.Data.ORMapper;
using TorveNor.Design.Report.Calendar;

namespace TorveNor.Design.Report.Service.FilterFactory
{
    public class CalendarProvidersFilter : ISqlReportFilter
    {
        public string ID { get; set; }

        public string Name { get; set; }

        public ReportDefinition Report { get; set; }

        /// <summary>
        /// The setter discards its value, so this stays false.
        /// </summary>
        public bool IsRuntimeEditable { get { return false; } set { } }
        public bool IsSharingValue { get { return false; } }

        public ICalendarProvider[] CalendarProviders { get; set; }

        public DateTime StartDate { get; set; }

        public DateTime EndDate { get; set; }

        public void Apply(CompositeSelectStatement statement)
        {

            List<WhereCondition> whereConds = new List<WhereCondition>();

            // CalendarProviders must be set before Apply, because a null array throws in the
            // foreach. With an empty array, an OR set with no members is still added.
            foreach (var provider in CalendarProviders)
            {
                //Any calendar events that start within the range should show 
                //as well as calendar events that end within the range
                if(provider is ICalendarTimelineProvider)
                {
                    var timelineProvider = (ICalendarTimelineProvider)provider;

                    // This is an overlap test, so an event that begins before the window and runs
                    // past its start also matches.
                    AndWhereSet withinRange = new AndWhereSet(
                        new FieldWhereCondition(provider.FieldName, QueryMatchType.LessThanOrEqualTo, EndDate), 
                        new FieldWhereCondition(timelineProvider.EndDateFieldName, QueryMatchType.GreaterThanOrEqualTo, StartDate)
                    );

                    whereConds.Add(withinRange);
                } else
                {
                    // A provider with a single date field matches only when that date lies inside
                    // the window.
                    AndWhereSet withinRange = new AndWhereSet(
                        new FieldWhereCondition(provider.FieldName, QueryMatchType.GreaterThanOrEqualTo, StartDate), 
                        new FieldWhereCondition(provider.FieldName, QueryMatchType.LessThanOrEqualTo, EndDate)
                    );
                    whereConds.Add(withinRange);
                }
            }

            OrWhereSet orWhere = new OrWhereSet(whereConds.ToArray());
            statement.WhereConditions.WhereConditions.Add(orWhere);
            
        }

        public bool FilterApplies(CompositeSelectStatement jSelect)
        {
            return true;
        }
    }
}
