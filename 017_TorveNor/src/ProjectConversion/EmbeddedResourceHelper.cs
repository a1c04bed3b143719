/*
 * Reads resources embedded in this assembly by manifest name, either as text through a
 * StreamReader or as raw bytes copied in chunks into a memory stream.
 */
using System.IO;
using System.Reflection;

namespace TorveNor.ProjectConversion
{
    internal static class EmbeddedResourceHelper
    {
        internal static string LoadTextFromResource(string resourceName)
        {
            var assembly = typeof(EmbeddedResourceHelper).Assembly;
            using (Stream stream = assembly.GetManifestResourceStream(resourceName))
            using (StreamReader reader = new StreamReader(stream))
            {
                return reader.ReadToEnd();
            }
        }

        internal static byte[] LoadBytesFromResource(string resourceName)
        {
            var assembly = typeof(EmbeddedResourceHelper).Assembly;
            var buffer = new byte[16 * 1024];

            using (var stream = assembly.GetManifestResourceStream(resourceName))
            using (var memoryStream = new MemoryStream())
            {
                int read;
                // Copies in 16 KB chunks until Read returns 0 at the end of the stream. Only the
                // read count is written, since the last chunk may be shorter.
                while ((read = stream.Read(buffer, 0, buffer.Length)) > 0)
                {
                    memoryStream.Write(buffer, 0, read);
                }

                return memoryStream.ToArray();
            }
        }
    }
}
