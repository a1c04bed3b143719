/*
 * Describes how far a row's date lies from the current time as text such as "5 hours ago" or "3
 * hours from now". Calc first measures a gap that is never negative, plus a suffix that gives the
 * direction. It then picks one of three renderings: the general duration from DateUtilities when
 * neither flag is set, the first matching IntervalDescription when SpecifyIntervals is set, or
 * whole hours when only UseHours is set. A missing column, a non-date value or an unmatched
 * interval gives an empty string.
 */
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Properties;
using TorveNor.Utilities;
using System;
using System.Data;
using System.Linq;
using System.Runtime.Serialization;

namespace TorveNor.Design.Report.InlineFields
{
    /// <summary>
    /// Reads a date column and formats it to be representative of the time between eg 5 hrs ago
    /// </summary>
    [DataContract]
    [Writable]
    public class GetDateAge : SingleDateInlineField
    {
        /// <summary>
        /// Ignored whenever SpecifyIntervals is true, because Calc tests the interval mode first.
        /// </summary>
        [DataMember]
        [PropertyClassification(1, "Use hours", new string[] { " Data" })]
        public bool UseHours
        {
            get { return useHours; }
            set { useHours = value; OnPropertyChanged("UseHours"); }
        }

        [WritableValue]
        private bool useHours;


        [DataMember]
        [PropertyClassification(2, "Specify intervals", new string[] { " Data" })]
        public bool SpecifyIntervals
        {
            get { return specifyIntervals; }
            set { specifyIntervals = value; OnPropertyChanged("SpecifyIntervals"); }
        }

        [WritableValue]
        private bool specifyIntervals;

        /// <summary>
        /// Checked in array order, and the first entry whose range holds the gap supplies the text,
        /// so among overlapping entries the earliest one wins.
        /// </summary>
        [DataMember]
        [PropertyClassification(3, "Intervals", new string[] { " Data" })]
        [PropertyHiddenByValue("SpecifyIntervals", true)]
        public IntervalDescription[] Intervals
        {
            get { return intervals; }
            set { intervals = value; OnPropertyChanged("Intervals"); }
        }

        [WritableValue]
        private IntervalDescription[] intervals;

        public override object Calc(DataRow row)
        {
            if (string.IsNullOrEmpty(this.DateField))
            {
                return string.Empty;
            }

            object dataField = row[this.DateField];
            // A boxed DateTime passes this test; DBNull and other types fall through to an empty
            // string.
            if (dataField != null && typeof(DateTime?).IsAssignableFrom(dataField.GetType()))
            {
                var utcDateStarted = ((DateTime?)dataField).Value;
                var currentDecisionsDate = DateUtilities.Now();

                string suffix = string.Empty;
                TimeSpan totalClockTime = new TimeSpan();
                // The gap stays non-negative and the suffix carries the direction; equal times
                // leave a zero gap and an empty suffix.
                if (utcDateStarted > currentDecisionsDate)
                {
                    totalClockTime = utcDateStarted - currentDecisionsDate;
                    suffix = "from now";
                }
                else if (utcDateStarted < currentDecisionsDate)
                {
                    totalClockTime = currentDecisionsDate - utcDateStarted;
                    suffix = "ago";
                }

                if (this.UseHours == false && this.SpecifyIntervals == false)
                {
                    // A null duration falls through to the final empty-string return.
                    var duration = DateUtilities.GetDatesDuration(utcDateStarted, currentDecisionsDate);
                    if (duration != null)
                    {
                        return string.Format("{0} {1}", duration, suffix);
                    }
                }

                else if (this.SpecifyIntervals == true)
                {
                    // A null Intervals array acts as an empty one.
                    foreach (var interval in this.Intervals ?? new IntervalDescription[0])
                    {
                        if (totalClockTime >= interval.From)
                        {
                            // Without SpecifyTo the range has no upper bound: a 3-day gap matches
                            // an entry with From set to 1 day.
                            if (!interval.SpecifyTo || totalClockTime <= interval.To)
                            {
                                return interval.Description;
                            }
                        }
                    }
                }
                else if (this.UseHours == true)
                {
                    // The cast truncates: 90 minutes gives "1 hour ago" and 3.5 hours gives "3
                    // hours ago".
                    var totalHours = (int)totalClockTime.TotalHours;
                    if (totalHours >= 1)
                    {
                        return string.Format("{0} hour{1} {2}", totalHours, totalHours > 1 ? "s" : "", suffix);
                    }

                    return string.Format("less than an hour {0}", suffix);
                }
            }

            return string.Empty;
        }
    }
}
