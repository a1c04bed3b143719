/*
 * Holds the settings of one compile run, which Parse reads from a JSON file whose path is the
 * first command-line argument. Setting OutputAssemblyPath while Id is non-empty moves the file
 * into a subfolder named after Id and creates that folder on disk, so Id must already be set for
 * the move to happen. GetResultPath then places CompileResult.json beside the final output
 * assembly.
 */
using System;
using System.IO;
using Newtonsoft.Json;

namespace ObbeLio
{
    public class CompileParameters
    {
        private string outputAssemblyPath = null;
        /// <summary>
        /// Optional
        /// </summary>
        public string Id { get; set; }
        /// <summary>
        /// OutputPath \\Id\\Path.GetDirectory
        /// </summary>
        public string OutputAssemblyPath
        {
            get { return outputAssemblyPath; }
            set {
                // GetDirectoryName gives null for a root or null value, in which case the value is
                // stored unchanged.
                var path = Path.GetDirectoryName(value);
                // Example: Id "42" with "C:\out\Lib.dll" creates "C:\out\42" and stores
                // "C:\out\42\Lib.dll". The check is a plain text suffix test, so a directory that
                // already ends in "42" is not nested again.
                if (path != null && !string.IsNullOrEmpty(Id) && !path.EndsWith(Id))
                {
                    path = Path.Combine( path, Id);
                    // The folder is created as a side effect of the assignment, even if no compile
                    // follows.
                    Directory.CreateDirectory(path);
                    value = Path.Combine(path, Path.GetFileName(value)); }
                outputAssemblyPath = value;
            }
        }
        /// <summary>
        /// Required
        /// </summary>
       public string CodeDirectoryPath { get; set; }
        /// <summary>
        /// Optional defaults to false
        /// </summary>
        public bool IncludeDebugInfo { get; set; }
        /// <summary>
        /// Optional Defaults to "*.*"
        /// </summary>
        public string SearchPattern { get; set; }
        /// <summary>
        /// Optional
        /// </summary>
        public string[] AssembliesReferences { get; set; }
        /// <summary>
        /// Optional, temp directory location to keep assemblies. 
        /// </summary>
        public string TempDirectory { get; set; }
        /// <summary>
        /// Instance name to use when writing log files. 
        /// </summary>
        public string InstanceName { get; set; }

        public CompileParameters()
        {
            
        }
        /// <summary>
        /// Id is never set here, so this assignment never nests the path. The "*.*" pattern default
        /// applies only through this constructor.
        /// </summary>
        public CompileParameters(string codeDirectoryPath, string outputAssemblyPath, bool includeDebugInfo, string[] assembliesReferences, string searchPattern)
        {
            CodeDirectoryPath = codeDirectoryPath;
            OutputAssemblyPath = outputAssemblyPath;
            IncludeDebugInfo = includeDebugInfo;
            AssembliesReferences = assembliesReferences;
            SearchPattern = searchPattern ?? "*.*";
        }

        internal string GetResultPath()
        {
             return Path.Combine(Path.GetDirectoryName(OutputAssemblyPath), "CompileResult.json");
        }

        public static CompileParameters Parse(string[] args)
        {
            try
            {
                if (args == null || args.Length<1)
                {
                    // An empty array is reported as ArgumentNullException as well.
                    throw new ArgumentNullException("args");
                }

                return JsonConvert.DeserializeObject<CompileParameters>(File.ReadAllText(args[0]));

            }
            catch (Exception exception)
            {
                // Main calls Parse before Setup, so this error goes to the default "Primary" log,
                // not the instance's log.
                Logger.Instance.Error(exception,"Error parsing compile parameters");
                throw;
            }
        }
    }
}
