/*
 * Compiles a directory of C# source into a library with Roslyn. CompileParameters, set directly or
 * built by Parse from eight positional arguments, describes one compile, and CompileFromDirectory
 * turns it into a CompileResult. References are the given list plus every line of any
 * *AdditionalReferences.txt file under the source tree. The compilation is emitted to the temp
 * path and moved to the output path on success. On diagnostics or an exception, CompileError holds
 * the text, and the method still returns normally.
 */
using Microsoft.CodeAnalysis;
using Microsoft.CodeAnalysis.CSharp;
using Microsoft.CodeAnalysis.Emit;
using Serilog;
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;

namespace ObbeLio
{
    public static class CodeCompiler
    {
        /// <summary>
        /// Logs under the CompileParameters type and times the whole run. Id and OutputAssemblyPath
        /// are copied to the result before any file work, so they are set even if a later step
        /// throws.
        /// </summary>
        public static CompileResult CompileFromDirectory(CompileParameters compileParameters)
        {
            var logger = Serilog.Log.ForContext(typeof(CompileParameters));

            var timer = Stopwatch.StartNew();

            CompileResult compileResult = new CompileResult();

            try
            {
                logger.Debug($"compiling '{compileParameters.CodeDirectoryPath}'");
                compileResult.Id = compileParameters.Id;
                compileResult.OutputAssemblyPath = compileParameters.OutputAssemblyPath;

                string[] refItems = null;
                string[] refDlls = null;
                // The search is recursive, and each matching file adds one reference path per
                // line, so several list files are concatenated in the order GetFiles returns them.
                string[] additionalRef = Directory.GetFiles(compileParameters.CodeDirectoryPath, "*AdditionalReferences.txt", SearchOption.AllDirectories);
                if (additionalRef != null)
                {
                    foreach (var item in additionalRef)
                    {
                        if (File.Exists(item))
                        {
                            refItems = File.ReadAllLines(item);
                            if (refDlls == null)
                                refDlls = refItems;
                            else
                                refDlls = refDlls.Concat(refItems).ToArray();
                        }
                    }
                }

                // The given references come first, so two given paths plus three listed lines give
                // five entries. Duplicates are not removed.
                if (refDlls != null)
                    refDlls = compileParameters.AssembliesReferences.Concat(refDlls).ToArray();
                else
                    refDlls = compileParameters.AssembliesReferences;

                // Drops every path whose lowercase form ends in "csharp.dll", so both
                // "Microsoft.CSharp.dll" and "Microsoft.CodeAnalysis.CSharp.dll" are left out of
                // the references.
                refDlls = (from i in refDlls where !i.ToLower().EndsWith("csharp.dll") select i).ToArray();

                // Used only in the warning text below.
                string csFiles = compileParameters.CodeDirectoryPath + "\\" + compileParameters.SearchPattern;
                string[] filesCS = Directory.GetFiles(compileParameters.CodeDirectoryPath, compileParameters.SearchPattern, SearchOption.AllDirectories);

                // When SearchPattern matches nothing, only a warning is logged, and the result
                // returns with CompileError null, just as after a success.
                if (filesCS.Length == 0)
                    logger.Warning($"WARNING: '{csFiles}' not found\n\n");
                else
                {
                    string pathSource = compileParameters.CodeDirectoryPath;

                    // The files compiled are every *.cs file under the directory whatever
                    // SearchPattern is. The pattern only decides whether compiling happens at all.
                    var filelist = Directory.GetFiles(pathSource, "*.cs", SearchOption.AllDirectories);
                    string result = "";
                    string error = "";

                    // The query is deferred, so files are read and parsed when the compilation
                    // enumerates it. DEBUG is defined only when IncludeDebugInfo is true, and path
                    // puts file names into diagnostics.
                    var syntaxTrees = from f in filelist
                                      select CSharpSyntaxTree.ParseText(File.ReadAllText(f),
                                                                        options: new CSharpParseOptions(preprocessorSymbols: compileParameters.IncludeDebugInfo ? new[] { "DEBUG" } : Array.Empty<string>()),
                                                                        path: f);

                    // IncludeDebugInfo also chooses Debug over Release optimization, and nullable
                    // annotations are turned off for every file.
                    var cSharpOptions = new CSharpCompilationOptions(OutputKind.DynamicallyLinkedLibrary)
                        .WithOptimizationLevel(compileParameters.IncludeDebugInfo ? OptimizationLevel.Debug : OptimizationLevel.Release)
                        .WithConcurrentBuild(true)
                        .WithNullableContextOptions(NullableContextOptions.Disable);

                    logger.Debug($"creating assembly {compileParameters.TempDirectory}");

                    // A new GUID in "N" format, 32 hex digits, names the assembly, so identical
                    // sources still give a differently named assembly each time. Each reference
                    // path is read as metadata from its file.
                    CSharpCompilation compilation = CSharpCompilation.Create(
                        Guid.NewGuid().ToString("N"),
                        syntaxTrees: syntaxTrees,
                        references: from refPath in refDlls select MetadataReference.CreateFromFile(refPath),
                        cSharpOptions
                        );

                    logger.Debug("created assembly");

                    // TempDirectory is used as the output file path itself, not as a folder to put
                    // a file in.
                    string path = compileParameters.TempDirectory;
                    string pathXXX = compileParameters.TempDirectory;
                    logger.Debug($"create dll result in ( {pathXXX} )");

                    EmitResult r = compilation.Emit(path);

                    logger.Debug("created dll");

                    if (r.Success)
                    {
                        //copy temp dll to new path
                        string destFile = compileParameters.OutputAssemblyPath;
                        // Overwrite is true, so an existing file at OutputAssemblyPath is
                        // replaced, and the temp path no longer holds the dll afterwards.
                        File.Move(path, destFile, true);
                    }
                    else
                    {
                        // The split looks for the lowercase word "warning" anywhere in the
                        // diagnostic text, so an error whose message contains that word lands in
                        // Errors only, not in ErrorsWithoutWarnings.
                        foreach (Diagnostic err in r.Diagnostics)
                        {
                            // A diagnostic prints like "a.cs(3,5): error CS1002: ; expected",
                            // which has no "warning" and goes to result.
                            if (err.ToString().IndexOf("warning") == -1)
                            {
                                result += err.ToString() + "\n";
                            }
                            else
                            {
                                error += err.ToString() + "\n";
                            }
                        }
                        // A failed emit sets CompileError here; on success it stays null.
                        compileResult.CompileError = new CompileError
                        {
                            Errors = result + error,
                            ErrorsWithoutWarnings = result,
                            Files = filelist,
                            HasErrors = true
                        };
                    }
                }


            }
            catch (Exception e)
            {
                // The exception is logged and not rethrown. The caller gets the result with
                // whatever fields were set before the throw, and CompileError holds the exception.
                logger.Error(e, "");
                // Both error strings hold the full exception text with its stack trace, and Files
                // is left empty.
                compileResult.CompileError = new CompileError
                {
                    Errors = e.ToString(),
                    ErrorsWithoutWarnings = e.ToString(),
                    Files = Array.Empty<string>(),
                    HasErrors = true
                };
            }
            // The elapsed time is logged on every path, failures included.
            timer.Stop();
            logger.Debug($"compiling time {timer.Elapsed}");

            return compileResult;
        }
    }

    /// <summary>
    /// Settings for one compile. Id, IncludeDebugInfo, SearchPattern and InstanceName have
    /// defaults. The paths and AssembliesReferences must be set before CompileFromDirectory,
    /// because a null reference list fails when references are built.
    /// </summary>
    public class CompileParameters
    {
        /// <summary>
        /// project id, same compile result
        /// </summary>
        public string Id { get; set; } = string.Empty;

        /// <summary>
        /// output assembly path
        /// </summary>
        public string OutputAssemblyPath { get; set; }

        /// <summary>
        /// directory that contain source code to be compiled
        /// </summary>
        public string CodeDirectoryPath { get; set; }

        /// <summary>
        /// enable debug detail
        /// </summary>
        public bool IncludeDebugInfo { get; set; } = false;

        /// <summary>
        /// pattern for searching files
        /// </summary>
        public string SearchPattern { get; set; } = "*.cs";

        /// <summary>
        /// assemblies references
        /// </summary>
        public string[] AssembliesReferences { get; set; }

        /// <summary>
        /// the temp path 
        /// </summary>
        public string TempDirectory { get; set; }


        /// <summary>
        /// Has the same default as the instanceName of Logger.Setup.
        /// </summary>
        public string InstanceName { get; set; } = "Primary";

        /// <summary>
        ///  OutputAssemblyPath CodeDirectoryPath IncludeDebugInfo SearchPattern AssembliesReferences(base64) TempDirectory Id InstanceName
        /// </summary>
        public static CompileParameters Parse(string[] args)
        {
            // Arguments follow the order in the summary. Fewer than eight throw
            // IndexOutOfRangeException, a third argument other than "true" or "false" throws
            // FormatException, and the fifth must be Base64 of a string array that Deserialize can
            // read. Any exception is rethrown unchanged.
            try
            {
                CompileParameters compileParameters = new CompileParameters
                {
                    OutputAssemblyPath = args[0],
                    CodeDirectoryPath = args[1],
                    IncludeDebugInfo = bool.Parse(args[2]),
                    SearchPattern = args[3],
                    AssembliesReferences = Convert.FromBase64String(args[4]).Deserialize<string[]>(),
                    TempDirectory = args[5],
                    Id = args[6],
                    InstanceName = args[7]
                };
                return compileParameters;
            }
            catch (Exception ex)
            {
                throw;
            }

        }
    }
}
