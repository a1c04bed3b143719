/*
 * Merge field extension that outputs the weekday name of the chosen date in the current culture.
 */
using System;
using System.Globalization;
using TorveNor.ServiceLayer.Services.ContextData;

namespace TorveNor.Design.Text.FieldExtensions
{
    public class GetDayOfWeekFieldExtension : AbstractDateTextMergeFieldExtension
    {
        //--------------------------------------------------------------------------------------------------------------
        public override string GetMergeText(DataPair[] data)
        {
            string resault = null;
            
            // Throws when the date field is absent from the data.
            DateTime? dateTime = GetDateTime(this.DateField, data);

            if (dateTime != null)
                resault = DateTimeFormatInfo.CurrentInfo.GetDayName(dateTime.Value.DayOfWeek);

            return resault;
        }

        //--------------------------------------------------------------------------------------------------------------
        public override string Name
        {
            get { return "Get Day Of Week"; }
        }
       //--------------------------------------------------------------------------------------------------------------
    }
}
