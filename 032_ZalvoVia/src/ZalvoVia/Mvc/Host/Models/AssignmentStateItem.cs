/*
 * Extends the folder timeline item for assignments. After the base constructor runs, it reads the
 * Assignment output value and turns its positive time totals into short age strings. For completed
 * assignments with a completion time, it replaces the display date with that time minus 500
 * milliseconds.
 */
using System;
using System.Web;
using TorveNor.ServiceLayer.Actions;
using TorveNor.ServiceLayer.Services.ContextData;
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.ServiceLayer.Services.Assignments;

namespace ZalvoVia.Mvc.Host.Models
{
    public class AssignmentStateItem : FolderStateItem
    {
        Assignment assignment;
        public AssignmentStateItem(FolderEntitySummaryData dataItem) : base(dataItem)
        {
            // Output values of any other type leave both age strings null and keep the DisplayDate
            // set by the base constructor.
            assignment = dataItem.EntityData?.OutputValue as Assignment;
            if (assignment != null)
            {
                if (assignment.AssignmentTimeInSeconds > 0)
                {
                    AssignmentTimeAge = GetAge(TimeSpan.FromSeconds(assignment.AssignmentTimeInSeconds));
                }
                if (assignment.AssignmentInteractionTimeInSeconds > 0)
                {
                    AssignmentInteractionTimeAge = GetAge(TimeSpan.FromSeconds(assignment.AssignmentInteractionTimeInSeconds));
                }
                if(assignment.Completed && assignment.CompletedDateTime != null)
                {
                    this.DisplayDate = ((DateTime)assignment.CompletedDateTime).AddMilliseconds(-500);
                }
            }
        }

        public string AssignmentTimeAge { get; private set; }
        public string AssignmentInteractionTimeAge { get; private set; }

        private string GetAge(TimeSpan span)
        {
            // Buckets are coarse and use integer division: 400 days gives "1 year", 45 days "1
            // month", 10 days "1 week", and 3 days "3 days".
            if (span.Days >= 365)
            {
                return string.Format("{0} year{1}", (span.Days / 365), (span.Days / 365) == 1 ? "" : "s");
            }
            else if (span.Days >= 30)
            {
                return string.Format("{0} month{1}", (span.Days / 30), (span.Days / 30) == 1 ? "" : "s");
            }
            else if (span.Days >= 7)
            {
                return string.Format("{0} week{1}", (span.Days / 7), (span.Days / 7) == 1 ? "" : "s");
            }
            else if (span.Days >= 1)
            {
                return string.Format("{0} day{1}", span.Days, span.Days > 1 ? "s" : "");
            }
            else
            {
                // Under one day, whole minutes are used: 90 minutes gives "90 minutes", and 59
                // seconds gives "less than a minute".
                int minutes = (int)span.TotalMinutes;

                if (minutes >= 1)
                {
                    return string.Format("{0} minute{1}", minutes, minutes > 1 ? "s" : "");
                }
                else
                {
                    return "less than a minute";
                }

            }
        }
    }


    
}
