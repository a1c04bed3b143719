using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Actions;
using TorveNor.ServiceLayer.Services.ConfigurationStorage;
using TorveNor.ServiceLayer.Services.ContextData;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Utilities;
using System.Globalization;

namespace TorveNor.Design.Text
{
    /// <summary>
    /// A text merge field that retrieves the current date and time based on <seealso cref="DateUtilities.Now()"/>.
    /// </summary>
    public class InsertCurrentDateFieldExtension : AbstractTextMergeFieldExtension
    {
        /// <summary>
        /// Retrieves a string representation of the current date and time.
        /// </summary>
        /// <param name="data">The data set.</param>
        /// <returns>A string version of <seealso cref="DateUtilities.Now()"/>.</returns>
        public override string GetMergeText(DataPair[] data)
        {
            // Formats with the thread's current culture, not the user culture used by the number
            // fields, and includes the time as well as the date.
            return DateUtilities.Now().ToString(CultureInfo.CurrentCulture);
        }

        public override string Name
        {
            get
            {
                return "Insert Current Date";
            }
        }
    }
}
