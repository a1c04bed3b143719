using TorveNor.ServiceLayer.Actions;
using TorveNor.ServiceLayer.Services.ContextData;

namespace TorveNor.Design.Text
{
    /// <summary>
    /// A text merge field that converts a given string to lowercase.
    /// </summary>
    public class LowerFieldExtension : AbstractStringFieldExtension
    {
        /// <summary>
        /// Perform the actual conversion.
        /// </summary>
        /// <param name="data">The data set containing the data to be processed.</param>
        /// <returns></returns>
        public override string GetMergeText(DataPair[] data)
        {
            // Null input stays null. ToLower uses the current culture's casing rules.
            return GetText(TextField, data)?.ToLower();
        }

        public override string Name
        {
            get
            {
                return "Lower";
            }
        }
    }
}
