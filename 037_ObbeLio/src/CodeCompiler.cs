/*
 * Compiles every source file matching a pattern under a directory into one library with Roslyn and
 * reports the outcome as a CompileResult. CompileFromDirectory deletes the previous output and
 * parses each file as C# 8. It turns the reference paths into metadata references after
 * FindAndRemoveDuplicateAssemblies drops repeated identities and a filter drops test paths, then
 * emits straight into the output file. GetErrorAndWarnings summarizes emit failures, while
 * exceptions become a CompileError built from the exception itself.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Microsoft.CodeAnalysis;
using Microsoft.CodeAnalysis.CSharp;

namespace ObbeLio
{
    public static class CodeCompiler
    {
        private static IEnumerable<string> FindAndRemoveDuplicateAssemblies(string[] assemblies)
        {
             if (assemblies == null)
             {
                 return new string[] {};
             }
            var assembliesOut = new List<string>(assemblies);
            var appDomainReferences = new List<Assembly>();
            foreach (var asmPath in assemblies)
            {
                var asm = AppDomain.CurrentDomain.GetAssemblies()
                    .FirstOrDefault(alla => !alla.IsDynamic && alla.Location == asmPath);
                if (asm != null)
                {
                    appDomainReferences.Add(asm);
                }
            }
            var alreadyProcessed = new List<System.Reflection.Assembly>();
            foreach (var asm in appDomainReferences)
            {
                if (!alreadyProcessed.Contains(asm))
                {
                    alreadyProcessed.Add(asm);
                    // Reference inequality means one path listed twice maps to the same Assembly
                    // object twice and is not counted as a duplicate, so both copies stay.
                    var dupes = appDomainReferences.Where(oa => oa.GetName().FullName == asm.GetName().FullName && oa != asm).ToArray();
                    if (dupes.Length > 0)
                    {
                        // The duplicates are marked processed so that, on their own turn, they
                        // cannot remove the assembly that was kept.
                        Array.ForEach(dupes, o => alreadyProcessed.Add(o));
                        // List.Remove deletes only the first occurrence of that location string.
                        Array.ForEach(dupes, o => assembliesOut.Remove(o.Location));
                    }
                }
            }
            return assembliesOut.ToArray();
        }

        /// <summary>
        /// The previous output is deleted first, so a failed build never leaves an old library in
        /// place. Any exception deletes the partial file and returns a result whose CompileError holds it.
        /// </summary>
        public static CompileResult CompileFromDirectory(CompileParameters compileParameters)
        {
            var dllFile = new FileInfo(compileParameters.OutputAssemblyPath);
            if (dllFile.Exists)
            {
                dllFile.Delete();
            }

            var compileResult = new CompileResult();
            compileResult.Id = compileParameters.Id;
            compileResult.OutputAssemblyPath = compileParameters.OutputAssemblyPath;
            try
            {
                  var parseOptions = CSharpParseOptions.Default.WithLanguageVersion(LanguageVersion.CSharp8);
                  // The search is recursive through all subfolders. Each file path becomes the
                  // tree's path, so diagnostics can name the file.
                  var files = Directory.GetFiles(compileParameters.CodeDirectoryPath, compileParameters.SearchPattern, SearchOption.AllDirectories);
                  // Select is lazy: files are read and parsed only when the compilation enumerates
                  // them, which still happens inside the try, so read errors reach the catch.
                  var syntaxTrees = files.Select(file =>
                      SyntaxFactory.ParseSyntaxTree(File.ReadAllText(file), parseOptions, file));
                  // Any reference whose path contains "UnitTests" anywhere, matched
                  // case-sensitively, is dropped. CreateFromFile throws for a missing file, and
                  // that exception is caught below.
                  var references = FindAndRemoveDuplicateAssemblies(compileParameters.AssembliesReferences).Where(reference => !reference.Contains("UnitTests")).Select(reference =>
                      MetadataReference.CreateFromFile(reference));
                  // Positionally these set a library output, no reported suppressed diagnostics,
                  // no module, main type, script class or usings, Debug optimization, no overflow
                  // checking and no unsafe code.
                  var options = new CSharpCompilationOptions(
                      OutputKind.DynamicallyLinkedLibrary,
                      false,
                      null,
                      null,
                      null,
                      null,
                      OptimizationLevel.Debug,
                      false,
                      false);

                  // The assembly name is the output file name with its extension, for example
                  // "Lib.dll".
                  CSharpCompilation compilation = CSharpCompilation.Create(dllFile.Name, syntaxTrees, references,
                      options);

                  using (var outStream = dllFile.Create())
                  {
                      // Only the assembly stream is passed to Emit, so no separate symbol file is
                      // written.
                      var emitResult = compilation.Emit(outStream);
                      if (!emitResult.Success)
                      {
                          var compileError = GetErrorAndWarnings(emitResult.Diagnostics);
                          Logger.Instance.Error(compileError.ErrorsWithoutWarnings);
                          // CompileError is set only on failure. On success it stays null and
                          // serializes as null in the result JSON.
                          compileResult.CompileError = compileError;
                      }
                      else
                      {
                          Logger.Instance.Debug("Compile Success");
                          Logger.Instance.Information("Compiled output at: "+compileParameters.OutputAssemblyPath);
                      }
                  }
            }
            catch (Exception ex)
            {
                    if (dllFile.Exists)
                    {
                        dllFile.Delete();
                    }
                    Logger.Instance.Error(ex.Message);
                    // Errors carries the full exception text including its stack trace,
                    // ErrorsWithoutWarnings only the message, and Files stays null.
                    compileResult.CompileError = new CompileError
                    {
                        HasErrors = true,
                        Errors = ex.ToString(),
                        ErrorsWithoutWarnings = ex.Message
                    };
            }

            return compileResult;
        }

        /// <summary>
        /// Only errors and warnings promoted to errors count, so plain warnings never reach the
        /// result. With no such diagnostics it returns HasErrors false and null fields.
        /// </summary>
        private static CompileError GetErrorAndWarnings(System.Collections.Immutable.ImmutableArray<Diagnostic> diagnostics)
        {
            var compileError = new CompileError();
            var failures = diagnostics.Where(diagnostic =>
                diagnostic.IsWarningAsError ||
                diagnostic.Severity == DiagnosticSeverity.Error).ToArray();
            if (failures.Length > 0)
            {
                var filesOut = new List<string>();
                var errorMessage = new System.Text.StringBuilder();
                var errorsOnly = new System.Text.StringBuilder();
                foreach (Diagnostic diagnostic in failures)
                {
                    var outError = "";
                    if (diagnostic.Location != null && diagnostic.Location.SourceTree != null)
                    {
                        // Produces a line such as "Compile Error : C:\src\A.cs [120..135)", where
                        // the bracketed span holds character offsets into that file.
                        outError = string.Format("Compile {0} : {1} {2}", diagnostic.Severity, diagnostic.Location.SourceTree.FilePath, diagnostic.Location.SourceSpan);
                    }
                    else
                    {
                        outError = diagnostic.ToString();
                    }
                    errorMessage.AppendLine(outError);
                    // Only diagnostics whose severity is Error are added to ErrorsWithoutWarnings,
                    // each with its full diagnostic text.
                    var errOut = diagnostic.Severity == DiagnosticSeverity.Error ? diagnostic.ToString() : "";
                    if (!string.IsNullOrEmpty(errOut))
                    {
                        errorsOnly.AppendLine(errOut);
                    }
                    var filePath = diagnostic.Location?.SourceTree?.FilePath;
                    if (!string.IsNullOrWhiteSpace(filePath))
                    {
                        // Paths are not de-duplicated, so a file with three failures appears three
                        // times.
                        filesOut.Add(filePath);
                    }
                }
                compileError.HasErrors = true;
                compileError.Files = filesOut.ToArray();
                compileError.Errors = errorMessage.ToString();
                compileError.ErrorsWithoutWarnings = errorsOnly.ToString();
            }

            return compileError;
        }
    }
}
