/*
 * Reads a typed setting from an editor's name-value pairs.
 */
using TorveNor.ServiceLayer.Services.ContextData;

namespace ZalvoVia.Mvc.Host.Utilities
{
    public static class PropertyGridHelper
    {
        public static T GetEditorConfigurationValue<T>(DataPair[] dataPairs, string dataKey)
        {
            object foundData = null;
            if (dataPairs != null && dataPairs.Length > 0)
            {
                DataPair foundDataPair = System.Linq.Enumerable.FirstOrDefault(dataPairs, dp => dp.Name == dataKey);
                if (null != foundDataPair)
                    foundData = foundDataPair.OutputValue;
            }
            
            // The first pair whose Name matches ordinally wins. A null or empty array, no match, a
            // null value, or a value not of type T all give default(T).
            return foundData is T ? (T)foundData : default(T);

        }
    }
}
