using TorveNor.ServiceLayer.Actions;
using TorveNor.ServiceLayer.Services.ContextData;
using System.Globalization;

namespace TorveNor.Design.Text
{
    /// <summary>
    /// A text merge field that retrieves the first letter/character in a given string.
    /// </summary>
    public class GetFirstLetterFieldExtension : AbstractStringFieldExtension
    {
        /// <summary>
        /// Perform the actual retrieval of the first letter/character. 
        /// </summary>
        /// <param name="data">The data set containing the string.</param>
        /// <returns>A string containing only the first letter/character in the given string. Returns <see langword="null"/> if the given string is empty or <see langword="null"/>.
        /// </returns>
        public override string GetMergeText(DataPair[] data)
        {
            // The first UTF-16 char is taken, so a surrogate pair or combining sequence yields
            // only its first half.
            string mergeText = GetText(TextField, data);
            if (string.IsNullOrEmpty(mergeText))
                return null;

            // Char.ToString ignores the provider; the char is returned unchanged, not
            // case-converted.
            return mergeText[0].ToString(CultureInfo.CurrentCulture);
        }

        public override string Name
        {
            get
            {
                return "Get First Letter";
            }
        }
    }
}
