using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;

namespace ObbeLio
{
    public static partial class AssemblyHandling
    {
        /// <summary>
        /// Library paths by simple assembly name, which AssemblyResolve loads from.
        /// </summary>
        private static readonly Dictionary<string, string> AssemblyPath = new Dictionary<string, string>();
    }

    public static class ByteArrayExtensions
    {
        /// <summary>
        /// Reads a value written as UTF-8 JSON (the base64 argument of CompileParameters.Parse).
        /// </summary>
        public static T Deserialize<T>(this byte[] value)
        {
            return JsonConvert.DeserializeObject<T>(System.Text.Encoding.UTF8.GetString(value));
        }
    }
}
