/*
 * Holds one calendar entry of report output: a start date, an end date and a text. Each value
 * lives in a private field marked [WritableValue], and the public properties read and write those
 * fields directly, with no conversion.
 */
using TorveNor.Design.ConfigurationStorage.Attributes;
using System;

namespace TorveNor.Design.Report
{
    [Writable]
    public class CalendarOutputData
    {
        /// <summary>
        /// Both dates stay at DateTime.MinValue until set, and nothing here requires the end date
        /// to follow the start date.
        /// </summary>
        [WritableValue]
        private DateTime startDate, endDate;
        [WritableValue]
        private String text;
        public DateTime StartDate
        {
            get
            {
                return this.startDate;
            }
            set
            {
                this.startDate = value;
            }
        }

        public DateTime EndDate
        {
            get
            {
                return this.endDate;
            }
            set
            {
                this.endDate = value;
            }
        }

        public String Text
        {
            get
            {
                return this.text;

            }
            set
            {
                this.text = value;
            }
        }
    }
}
