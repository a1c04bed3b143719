/*
 * Holds seven persisted day-of-week flags for a schedule and answers, for any date, whether that
 * date's weekday is switched on. Each flag is a private field with WritableValue and ORMField
 * attributes. Each is exposed through a property that PropertyClassification places in the days
 * setup category, in Monday-to-Sunday order by its index. IncludeDate maps DateTime.DayOfWeek onto
 * the matching property, so derived schedules can filter candidate dates by weekday.
 */
using System;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.ServiceLayer.Actions;
using TorveNor.Data.ORMapper;
using TorveNor.Design.Properties;
using TorveNor.Utilities.validation.Rules;
using TorveNor.ServiceLayer.Services.ConfigurationStorage;
using TorveNor.ServiceLayer.Actions.Common;
using TorveNor.Design.ConfigurationStorage.Attributes;

namespace TorveNor.ServiceLayer.Services.Scheduling
{
    /// <summary>
    /// Being abstract and not overriding CalculateSchedule, it leaves date generation to subclasses
    /// and adds only the weekday flags and IncludeDate.
    /// </summary>
    [Writable]
    public abstract class AbstractDayOfWeekSchedule: AbstractSchedule
    {
        [WritableValue]
        [ORMField]
        bool monday = false;

        [WritableValue]
        [ORMField]
        bool tuesday = false;

        [WritableValue]
        [ORMField]
        bool wedneday = false;

        [WritableValue]
        [ORMField]
        bool thursday = false;

        [WritableValue]
        [ORMField]
        bool friday = false;

        [WritableValue]
        [ORMField]
        bool saturday = false;

        /// <summary>
        /// Unlike the other six days, Sunday starts enabled, so a new instance includes only
        /// Sundays until the flags are changed.
        /// </summary>
        [WritableValue]
        [ORMField]
        bool sunday = true;


        [PropertyClassification(new string[] { "[ONLY ON] Schedule Setup (Days)" }, 1)]
        public bool Monday
        {
            get { return this.monday; }
            set { this.monday = value; }
        }

        [PropertyClassification(new string[] { "[ONLY ON] Schedule Setup (Days)" }, 2)]
        public bool Tuesday
        {
            get { return this.tuesday; }
            set { this.tuesday = value; }
        }

        [PropertyClassification(new string[] { "[ONLY ON] Schedule Setup (Days)" }, 3)]
        public bool Wedneday
        {
            get { return this.wedneday; }
            set { this.wedneday = value; }
        }

        [PropertyClassification(new string[] { "[ONLY ON] Schedule Setup (Days)" }, 4)]
        public bool Thursday
        {
            get { return this.thursday; }
            set { this.thursday = value; }
        }

        [PropertyClassification(new string[] { "[ONLY ON] Schedule Setup (Days)" }, 5)]
        public bool Friday
        {
            get { return this.friday; }
            set { this.friday = value; }
        }

        [PropertyClassification(new string[] { "[ONLY ON] Schedule Setup (Days)" }, 6)]
        public bool Saturday
        {
            get { return this.saturday; }
            set { this.saturday = value; }
        }

        [PropertyClassification(new string[] { "[ONLY ON] Schedule Setup (Days)" }, 7)]
        public bool Sunday
        {
            get { return this.sunday; }
            set { this.sunday = value; }
        }
        /// <summary>
        /// Returns the flag for the date's weekday; the time of day and the date's Kind play no
        /// part. Example: any DateTime that falls on a Wednesday returns Wedneday, which is false
        /// on a new instance.
        /// </summary>
        public bool IncludeDate(DateTime date)
        {
            switch (date.DayOfWeek)
            {
                case (DayOfWeek.Monday):
                    {
                        return this.Monday;
                    }
                case (DayOfWeek.Tuesday):
                    {
                        return this.Tuesday;
                    }
                case (DayOfWeek.Wednesday):
                    {
                        return this.Wedneday;
                    }
                case (DayOfWeek.Thursday):
                    {
                        return this.Thursday;
                    }
                case (DayOfWeek.Friday):
                    {
                        return this.Friday;
                    }
                case (DayOfWeek.Saturday):
                    {
                        return this.Saturday;
                    }
                case (DayOfWeek.Sunday):
                    {
                        return this.Sunday;
                    }
            }
            // Reached only for a DayOfWeek value outside the seven named members, such as one cast
            // from an int; such dates are treated as included.
            return true;
        }

    }
}
