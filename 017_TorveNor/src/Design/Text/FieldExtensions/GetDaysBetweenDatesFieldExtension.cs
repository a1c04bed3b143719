/*
 * Merge field extension that outputs the whole number of days from the start date to the end date.
 */
using System;
using System.Globalization;
using TorveNor.ServiceLayer.Services.ContextData;

namespace TorveNor.Design.Text.FieldExtensions
{
    public class GetDaysBetweenDatesFieldExtension : AbstractPeriodTextMergeFieldExtension
    {
        //--------------------------------------------------------------------------------------------------------------
        public override string GetMergeText(DataPair[] data)
        {
            // Math.Round rounds midpoints to even: 60 hours gives 2.5 and then "2", while 84 hours
            // gives 3.5 and then "4". An end before the start gives a negative count.
            return Math.Round(GetPeriod(data).TotalDays).ToString(CultureInfo.CurrentCulture);
        }

        //--------------------------------------------------------------------------------------------------------------
        public override string Name
        {
            get { return "Get Days Between Dates"; }
        }
       //--------------------------------------------------------------------------------------------------------------
    }
}
