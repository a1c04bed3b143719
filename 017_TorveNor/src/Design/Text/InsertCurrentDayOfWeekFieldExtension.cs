using TorveNor.ServiceLayer.Actions;
using TorveNor.ServiceLayer.Services.ContextData;
using TorveNor.Utilities;
using System.Globalization;

namespace TorveNor.Design.Text
{
    /// <summary>
    /// A text merge field that retrieves the full name of the current day of the week.
    /// </summary>
    public class InsertCurrentDayOfWeekFieldExtension : AbstractTextMergeFieldExtension
    {
        /// <summary>
        /// Performs the actual determination of the day of the week.
        /// </summary>
        /// <param name="data">The data set.</param>
        /// <returns>The full name of the current day of the week based on <seealso cref="DateUtilities.Now()"/>. For example, 'Tuesday'.</returns>
        public override string GetMergeText(DataPair[] data)
        {
            // The day name comes from the current thread culture, so "Tuesday" appears as "mardi"
            // under a French culture.
            var dateFormat = DateTimeFormatInfo.CurrentInfo;
            return dateFormat.GetDayName(DateUtilities.Now().DayOfWeek);
        }

        public override string Name
        {
            get
            {
                return "Insert Current Day Of Week";
            }
        }
    }
}
