/*
 * Merge field extension that outputs the whole number of hours from the start date to the end
 * date.
 */
using System;
using System.Globalization;
using TorveNor.ServiceLayer.Services.ContextData;

namespace TorveNor.Design.Text.FieldExtensions
{
    public class GetHoursBetweenDatesFieldExtension : AbstractPeriodTextMergeFieldExtension
    {
        //--------------------------------------------------------------------------------------------------------------
        public override string GetMergeText(DataPair[] data)
        {
            // Halves round to the even neighbour: 90 minutes gives 1.5 and then "2", while 150
            // minutes gives 2.5 and then "2".
            return Math.Round(GetPeriod(data).TotalHours).ToString(CultureInfo.CurrentCulture);
        }

        //--------------------------------------------------------------------------------------------------------------
        public override string Name
        {
            get { return "Get Hours Between Dates"; }
        }
       //--------------------------------------------------------------------------------------------------------------
     }
}
