/*
 * Reads resources embedded in the assembly that defines this class, either as text or as a byte
 * array.
 */
using System.IO;
using System.Reflection;

namespace TorveNor.ProjectConversion
{
    internal static class EmbeddedResourceHelper
    {
        /// <summary>
        /// An unknown name makes GetManifestResourceStream return null, so the StreamReader
        /// constructor throws ArgumentNullException.
        /// </summary>
        internal static string LoadTextFromResource(string resourceName)
        {
            Assembly assembly = typeof(EmbeddedResourceHelper).Assembly;
            using (Stream stream = assembly.GetManifestResourceStream(resourceName))
            {
                using (StreamReader streamReader = new StreamReader(stream))
                {
                    return streamReader.ReadToEnd();
                }
            }
        }

        internal static byte[] LoadBytesFromResource(string resourceName)
        {
            Assembly assembly = typeof(EmbeddedResourceHelper).Assembly;
            // Copies in 16 KB chunks until Read returns 0, because a stream may return fewer bytes
            // than asked for.
            byte[] buffer = new byte[16384];

            using (Stream stream = assembly.GetManifestResourceStream(resourceName))
            {
                using (MemoryStream memoryStream = new MemoryStream())
                {
                    int amountRead;

                    while((amountRead = stream.Read(buffer, 0, buffer.Length)) > 0)
                    {
                        memoryStream.Write(buffer, 0, amountRead);
                    }

                    return memoryStream.ToArray();
                }
            }
        }
    }
}
