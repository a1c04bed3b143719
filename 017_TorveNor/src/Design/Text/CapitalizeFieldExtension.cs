using System;
using TorveNor.ServiceLayer.Actions;
using TorveNor.ServiceLayer.Services.ContextData;
using TorveNor.ServiceLayer.Utilities;

namespace TorveNor.Design.Text
{
    /// <summary>
    /// Text merge field for converting a given string to uppercase. 
    /// </summary>
    public class CapitalizeFieldExtension : AbstractStringFieldExtension
    {
        /// <summary>
        /// Performs the conversion into uppercase.
        /// </summary>
        /// <param name="data"></param>
        /// <returns></returns>
        public override string GetMergeText(DataPair[] data)
        {
            // Null input stays null. ToUpper uses the current culture, so results differ by
            // culture, for example with Turkish "i".
            return GetText(TextField, data)?.ToUpper();
        }

        public override string Name
        {
            get
            {
                return "Capitalize";
            }
        }
    }
}
