/*
 * Converts a dictionary into DataPair name/value pairs and reads a typed value back out of such an
 * array by name.
 */
using System.Collections.Generic;
using System.Linq;
using TorveNor.ServiceLayer.Services.ContextData;

namespace ZalvoVia.Mvc.Host.Models
{
    public static class Extenders
    {
        public static DataPair[] ToDataPairArray(this IDictionary<string, object> data)
        {
            if (data != null)
            {
                return data.Select(p => new DataPair() { Name = p.Key, OutputValue = p.Value }).ToArray();
            }

            return new DataPair[0];
        }

        public static T GetValue<T>(this DataPair[] dataPairs, string key)
        {
            DataPair pair = dataPairs.Where(s => s.Name == key).FirstOrDefault();

            if (pair != null)
            {
                // A missing key, a null value or a value of another type all give default(T), and
                // only the first pair with a matching name is read.
                if (!(pair.OutputValue is T))
                {
                    return default(T);
                }

                return (T)pair.OutputValue;
            }

            return default(T);
        }

    }
}
