/*
 * Merge field extension that outputs the raw period from the start date to the end date as text.
 */
using TorveNor.ServiceLayer.Services.ContextData;

namespace TorveNor.Design.Text.FieldExtensions
{
    public class GetTimespanBetweenDatesFieldExtension : AbstractPeriodTextMergeFieldExtension
    {
        //--------------------------------------------------------------------------------------------------------------
        public override string GetMergeText(DataPair[] data)
        {
            // Uses TimeSpan's constant format [-][d.]hh:mm:ss[.fffffff], so 26.5 hours gives
            // "1.02:30:00", and a reversed range gets a leading minus.
            return GetPeriod(data).ToString();
        }

        //--------------------------------------------------------------------------------------------------------------
        public override string Name
        {
            get { return "Get Time Between Dates"; }
        }
        //--------------------------------------------------------------------------------------------------------------
    }
}
