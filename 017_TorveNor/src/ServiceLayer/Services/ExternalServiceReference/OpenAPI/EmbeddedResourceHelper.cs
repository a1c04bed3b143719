/*
 * Loads text templates that are embedded in the assembly, and prepares a tools directory for an
 * external OpenAPI client generator. A template name becomes a manifest resource name made of this
 * class's namespace plus ".Templates.". EnsureOpenAPIGeneratorExePresent writes both templates
 * into the tools directory on every call, before it checks anything. It then returns at once if
 * the executable is already there; otherwise it copies the embedded zip to disk and extracts it.
 */
using System;
using System.IO;
using System.Reflection;
using System.IO.Compression;

namespace TorveNor.ServiceLayer.Services.ExternalServiceReference.OpenAPI
{
    /// <summary>
    /// This class is aimed to help find and access the Embedded Resource this library is loaded with.
    /// </summary>
    class EmbeddedResourceHelper
    {
        private const string DATA_TYPE_TEMPLATE = "OpenAPITypeTemplate.vm";
        private const string FLOW_STEP_TEMPLATE = "OpenAPIStepTemplate.vm";

        internal static string GetTemplateString(string vmTemplateName)
        {
            Assembly currentAssembly = typeof(EmbeddedResourceHelper).Assembly;
            // Example: "OpenAPITypeTemplate.vm" resolves to
            // "TorveNor.ServiceLayer.Services.ExternalServiceReference.OpenAPI.Templates.OpenAPITypeTemplate.vm".
            string fullResourceName = typeof(EmbeddedResourceHelper).Namespace + ".Templates." + vmTemplateName;
            using (Stream stream = currentAssembly.GetManifestResourceStream(fullResourceName))
            {
                using (StreamReader reader = new StreamReader(stream))
                {
                    return reader.ReadToEnd();
                }
            }
        }

        internal static string EnsureOpenAPIGeneratorExePresent()
        {
            string toolsDir = Settings.GetSettings().ToolsDirectory;
            var toolFilePath = Path.Combine(toolsDir, "Fonlow.OpenAPIGenerator", "Fonlow.OpenApiClientGen.exe");
            var zipFilePath = Path.Combine(toolsDir, "Fonlow.OpenAPIGenerator.zip");

            // Both template files are overwritten on each call, even when the executable already
            // exists and the method returns early.
            File.WriteAllText(Path.Combine(toolsDir, DATA_TYPE_TEMPLATE), GetTemplateString(DATA_TYPE_TEMPLATE));
            File.WriteAllText(Path.Combine(toolsDir, FLOW_STEP_TEMPLATE), GetTemplateString(FLOW_STEP_TEMPLATE));

            // An existing executable skips both the zip copy and the extraction.
            if (File.Exists(toolFilePath))
                return toolFilePath;

            //Extract the zip file embedded in the project into a file
            foreach (var resName in System.Reflection.Assembly.GetExecutingAssembly().GetManifestResourceNames())
            {
                // Matching only the case-insensitive suffix finds the zip whatever namespace
                // prefix its manifest name carries.
                if (resName.EndsWith("Fonlow.OpenAPIGenerator.zip", System.StringComparison.InvariantCultureIgnoreCase))
                {
                    using (Stream stream = System.Reflection.Assembly.GetExecutingAssembly().GetManifestResourceStream(resName))
                    {
                        using (var file = File.Create(zipFilePath))
                        {
                            stream.CopyTo(file);
                            // Leaving the loop after the first match still disposes the file and
                            // the stream through their using blocks.
                            break;
                        }
                    }
                }
            }

            //Extract the Zip file into the tools directory
            System.IO.Compression.ZipFile.ExtractToDirectory(zipFilePath, toolsDir);

            //See if we can access toolFilePath
            if (!File.Exists(toolFilePath))
                LogConstants.INTEGRATIONS.Error("Cannot extract " + toolFilePath);

            // The path is returned even when the file is still missing after extraction; that
            // failure is only logged.
            return toolFilePath;
        }

        public static string GetDataTypeTemplate()
        {
            return GetTemplateString(DATA_TYPE_TEMPLATE);
        }

        public static string GetStepTemplate()
        {
            return GetTemplateString(FLOW_STEP_TEMPLATE);
        }
    }
}
