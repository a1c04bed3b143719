/*
 * Input for a compile run that can be written to disk as JSON. The parameterless constructor gives
 * each instance a new GUID Id plus the temp directory and the application-domain name. Both the
 * written input file and the result path sit in a folder named by that Id, beside the output
 * assembly.
 */
using static TorveNor.ServiceLayer.Settings;
using Newtonsoft.Json;
using System;
using System.IO;

namespace TorveNor.Utilities.CodeGeneration.CodeBucket
{
    public class CompileParameters
    {
        public string Id { get; }

        public CompileParameters()
        {
            this.Id = Guid.NewGuid().ToString();
            TempDirectory = CodeCompiler.GetTempDirectory();
            InstanceName = InstanceSettings.AppDomainName;
        }

        /// <summary>
        /// Chains to the parameterless constructor, so Id, TempDirectory and InstanceName are set
        /// before these values; a null search pattern becomes "*.*".
        /// </summary>
        public CompileParameters(
            string codeDirectoryPath,
            string outputAssemblyPath,
            bool includeDebugInfo,
            string[] assembliesReferences,
            string searchPattern
        ) : this()
        {
            CodeDirectoryPath = codeDirectoryPath;
            OutputAssemblyPath = outputAssemblyPath;
            IncludeDebugInfo = includeDebugInfo;
            AssembliesReferences = assembliesReferences;
            SearchPattern = searchPattern ?? "*.*";
        }

        public string CodeDirectoryPath { get; set; }

        public string OutputAssemblyPath { get; set; }

        public bool IncludeDebugInfo { get; set; }

        public string SearchPattern { get; set; }

        public string[] AssembliesReferences { get; set; }
        public string TempDirectory { get; set; }
        public string InstanceName { get; set; }
        /// <summary>
        /// Only builds the path and creates no directory, unlike WriteInputArgumentsAndGetPath. For
        /// example, output C:\build\App.dll with Id abc gives C:\build\abc\CompileResult.json.
        /// </summary>
        internal string GetResultPath()
        {
            var dir = Path.GetDirectoryName(OutputAssemblyPath);
            var compileResultDir = Path.Combine(dir, Id);
            var compileResultPath = Path.Combine(compileResultDir, "CompileResult.json");
            return compileResultPath;
        }

        public string ToJson()
        {
            return JsonConvert.SerializeObject(this, Formatting.Indented);
        }

        public string WriteInputArgumentsAndGetPath()
        {
            var dir = Path.GetDirectoryName(OutputAssemblyPath);
            var inputArgumentsDir = Path.Combine(dir, Id);
            Directory.CreateDirectory(inputArgumentsDir);
            var inputArgumentsPath = Path.Combine(inputArgumentsDir, "InputArguments.json");
            File.WriteAllText(inputArgumentsPath, ToJson());
            return inputArgumentsPath;
        }
    }
}
