/*
 * Reads a text file embedded as a manifest resource in this test assembly and returns its whole
 * content as one string, closing the resource stream afterwards.
 */
using System.IO;

namespace HL7UnitTests
{
    class FileHelper
    {
        internal static string GetMessageFromResource(string resourceNameWithNameSpace)
        {
            System.Reflection.Assembly thisExe;
            thisExe = typeof(FileHelper).Assembly;

            // The name must be the full manifest name, such as
            // "HL7UnitTests.Messages.CLAngelTestDOB.txt".
            Stream file = thisExe.GetManifestResourceStream(resourceNameWithNameSpace);
            try
            {
                System.IO.StreamReader trdr = new System.IO.StreamReader(file);

                string outerXml = trdr.ReadToEnd();
                return outerXml;
            }
            finally
            {
                if (file != null)
                {
                    file.Close();
                }
            }
        }
    }
}
