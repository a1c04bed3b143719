/*
 * Merge field extension that outputs the year of the chosen date as a number formatted in the
 * current culture.
 */
using System;
using System.Globalization;
using TorveNor.ServiceLayer.Services.ContextData;

namespace TorveNor.Design.Text.FieldExtensions
{
    public class GetYearFromDateFieldExtension : AbstractDateTextMergeFieldExtension
    {
        //--------------------------------------------------------------------------------------------------------------
        public override string GetMergeText(DataPair[] data)
        {
            string resault = null; ;
            
            // A missing field throws. A value that is found but null converts to DateTime.MinValue
            // and so prints year 1.
            DateTime? dateTime = GetDateTime(this.DateField, data);

            if (dateTime != null)
                resault = dateTime.Value.Year.ToString(CultureInfo.CurrentCulture);

            return resault;
        }

        //--------------------------------------------------------------------------------------------------------------
        public override string Name
        {
            get { return "Get Year From Date"; }
        }
        //--------------------------------------------------------------------------------------------------------------
    }
}
