/*
 * Command-line entry point. It reads compile parameters from a JSON file, switches logging to the
 * instance name, validates the parameters, compiles, and writes the CompileResult as JSON beside
 * the output assembly. Any exception is logged and rethrown, so the process still fails visibly.
 */
using System;
using System.IO;

namespace ObbeLio
{
    public class Program
    {
        /// <summary>
        /// A static constructor runs before Main's body, so the resolve handler is in place before
        /// parsing or compiling starts. The custom folder is "bin" under the current working
        /// directory.
        /// </summary>
        static Program ()
        {
            //this allows us to dynamically resolve assemblies.
            AssemblyHandling.AddCustomDirectory(Environment.CurrentDirectory + "\\bin");
            AppDomain.CurrentDomain.AssemblyResolve += AssemblyHandling.AssemblyResolve;
        }
        
        static void Main(string[] args)
        {
            try
            {
                var param = CompileParameters.Parse(args);
                Logger.Setup(param.InstanceName);
                Logger.Instance.Information("Starting Up");

                var result = RunCompile(param);
                // Compile errors are part of the result rather than thrown, so this file is
                // written for failed builds too. It is not written only when an exception escapes.
                File.WriteAllText(param.GetResultPath(), result);
            }
            catch (Exception exception)
            {
                Logger.Instance.Error(exception,"Compile failed.");
                throw;
            }

        }

        private static string RunCompile(CompileParameters compileParams)
        {
                Logger.Instance.Debug("Running Compile Now");
                // Validation runs before compiling, so a missing code directory or output path
                // fails here with a logged message.
                CheckParamsAndLog(compileParams);

                return CodeCompiler.CompileFromDirectory(compileParams).ToJson();
        }

        private static void CheckParamsAndLog(CompileParameters param)
        {
            Logger.Instance.Debug("Checking Compile Parameters");
            if (param == null)
            {
                Logger.Instance.Error("Could not parse parameter");
                throw new Exception("Could not parse parameter");
            }

            if (string.IsNullOrWhiteSpace(param.CodeDirectoryPath))
            {
                Logger.Instance.Error("Invalid Parameter CodeDirectoryPath is null");
                throw new Exception("Invalid Parameter CodeDirectoryPath is null");
            }

            Logger.Instance.Information("Compiling for: "+param.CodeDirectoryPath);

            if (string.IsNullOrWhiteSpace(param.OutputAssemblyPath))
            {
                Logger.Instance.Error("Invalid Parameter OutputAssemblyPath is null");
                throw new Exception("Invalid Parameter OutputAssemblyPath is null");
            }
        }
    }
}
