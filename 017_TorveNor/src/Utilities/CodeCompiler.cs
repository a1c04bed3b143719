using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.Loader;
using Microsoft.CodeAnalysis;
using Microsoft.CodeAnalysis.CSharp;
using Microsoft.CodeAnalysis.Emit;
using TorveNor.Data.ORMapper;
using TorveNor.ServiceLayer.Services.Folder;

namespace TorveNor.Utilities
{
    /// <summary>
    /// Compiles the C# code the platform generates (code buckets, service clients, scripts) with
    /// Roslyn, against the assemblies of the running platform, and names the namespaces that
    /// generated code is put in.
    /// </summary>
    public static class CodeCompiler
    {
        private static Log log = new Log("Code Compiler");

        /// <summary>
        /// The folder for compiler temporary files; CleanTempDir empties it now and then.
        /// </summary>
        public static string GetTempDirectory()
        {
            string directory = Path.Combine(Path.GetTempPath(), "TorveNor", "CompilerTemp");
            Directory.CreateDirectory(directory);
            return directory;
        }

        /// <summary>
        /// A new file path in the temporary folder, for an assembly to compile to.
        /// </summary>
        public static string GetTempFileName()
        {
            return Path.Combine(GetTempDirectory(), Guid.NewGuid().ToString("N") + ".dll");
        }

        /// <summary>
        /// The namespace of the data types defined in a folder: the names in the folder's path,
        /// each made an identifier, joined by dots. A folder that is not found gives "Undefined".
        /// </summary>
        public static string BuildNameSpace(string folderId)
        {
            Folder folder = string.IsNullOrEmpty(folderId) ? null : new ORM<Folder>().Fetch(folderId);
            string path = folder?.FullPath;
            if (string.IsNullOrEmpty(path))
                path = folder?.EntityName;
            if (string.IsNullOrEmpty(path))
                return "Undefined";

            return string.Join(".", path.Split(new char[] { '/' }, StringSplitOptions.RemoveEmptyEntries)
                .Select(part => StringUtils.StripInvalidCharactersFromLanguageName(part, null, "_")));
        }

        /// <summary>
        /// The namespace of the code generated for one flow or rule, so that the types of each stay
        /// apart: "Generated.R" and the id as an identifier.
        /// </summary>
        public static string BuildNamespaceForRegistrationId(string registrationId)
        {
            return "Generated.R" + StringUtils.StripInvalidCharactersFromVariableName(registrationId);
        }

        /// <summary>
        /// The errors among the diagnostics, one a line.
        /// </summary>
        public static string GetCodeCompilationErrors(IEnumerable<Diagnostic> diagnostics)
        {
            return string.Join(Environment.NewLine, (diagnostics ?? Enumerable.Empty<Diagnostic>())
                .Where(d => d.Severity == DiagnosticSeverity.Error)
                .Select(d => d.ToString()));
        }

        /// <summary>
        /// Compiles the files of the folder that match the pattern into a library at
        /// outputAssemblyPath, against the given references and the assemblies of the platform.
        /// Code is compiled for the running .NET, whatever targetFramework is asked for. Throws with
        /// the compile errors when it fails.
        /// </summary>
        public static void CompileFromDirectory(string codeDirectory, string outputAssemblyPath, bool includeDebugInfo,
            TargetFramework targetFramework, string filePattern, bool includeSubdirectories, string[] references)
        {
            string[] files = Directory.GetFiles(codeDirectory, filePattern ?? "*.cs",
                includeSubdirectories ? SearchOption.AllDirectories : SearchOption.TopDirectoryOnly);
            SyntaxTree[] trees = files.Select(file => CSharpSyntaxTree.ParseText(File.ReadAllText(file), path: file, encoding: System.Text.Encoding.UTF8)).ToArray();

            CSharpCompilation compilation = CSharpCompilation.Create(Path.GetFileNameWithoutExtension(outputAssemblyPath))
                .WithOptions(new CSharpCompilationOptions(OutputKind.DynamicallyLinkedLibrary,
                    optimizationLevel: includeDebugInfo ? OptimizationLevel.Debug : OptimizationLevel.Release))
                .AddReferences(GetReferences(references))
                .AddSyntaxTrees(trees);

            EmitResult result;
            if (includeDebugInfo)
            {
                using (FileStream pdb = File.Create(Path.ChangeExtension(outputAssemblyPath, ".pdb")))
                using (FileStream dll = File.Create(outputAssemblyPath))
                {
                    result = compilation.Emit(dll, pdb);
                }
            }
            else
            {
                result = compilation.Emit(outputAssemblyPath);
            }

            if (!result.Success)
            {
                string errors = GetCodeCompilationErrors(result.Diagnostics);
                log.Error("Compiling " + codeDirectory + " failed: " + errors);
                throw new LoggedException("Error compiling code in " + codeDirectory + ":" + Environment.NewLine + errors);
            }
        }

        /// <summary>
        /// Compiles the code in memory against the assemblies of the platform and loads it. Throws
        /// with the compile errors when it fails.
        /// </summary>
        public static Assembly CompileCode(string code)
        {
            return CompileCode(code, null, null);
        }

        /// <summary>
        /// As CompileCode, against the given assembly files too, and writes the assembly to the
        /// output file when one is given.
        /// </summary>
        public static Assembly CompileCode(string code, string[] references, string outputAssemblyPath)
        {
            CSharpCompilation compilation = CSharpCompilation.Create(outputAssemblyPath != null ? Path.GetFileNameWithoutExtension(outputAssemblyPath) : "Compiled" + Guid.NewGuid().ToString("N"))
                .WithOptions(new CSharpCompilationOptions(OutputKind.DynamicallyLinkedLibrary))
                .AddReferences(GetReferences(references))
                .AddSyntaxTrees(CSharpSyntaxTree.ParseText(code));

            using (MemoryStream stream = new MemoryStream())
            {
                EmitResult result = compilation.Emit(stream);
                if (!result.Success)
                {
                    throw new LoggedException(GetCodeCompilationErrors(result.Diagnostics));
                }
                if (outputAssemblyPath != null)
                    File.WriteAllBytes(outputAssemblyPath, stream.ToArray());
                stream.Seek(0, SeekOrigin.Begin);
                return AssemblyLoadContext.Default.LoadFromStream(stream);
            }
        }

        /// <summary>
        /// The given assembly files, the assemblies of the runtime and the assemblies loaded in the
        /// platform (dynamic ones aside).
        /// </summary>
        private static MetadataReference[] GetReferences(string[] references)
        {
            HashSet<string> paths = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
            string trustedAssemblies = AppContext.GetData("TRUSTED_PLATFORM_ASSEMBLIES") as string;
            if (!string.IsNullOrEmpty(trustedAssemblies))
            {
                foreach (string path in trustedAssemblies.Split(Path.PathSeparator))
                    paths.Add(path);
            }
            foreach (Assembly assembly in AppDomain.CurrentDomain.GetAssemblies())
            {
                if (!assembly.IsDynamic && !string.IsNullOrEmpty(assembly.Location))
                    paths.Add(assembly.Location);
            }
            foreach (string reference in references ?? new string[0])
            {
                if (!string.IsNullOrEmpty(reference) && File.Exists(reference))
                    paths.Add(reference);
            }

            // Assemblies of the same name are referenced once, the given ones first.
            Dictionary<string, string> byName = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            foreach (string reference in (references ?? new string[0]).Where(r => !string.IsNullOrEmpty(r) && File.Exists(r)).Concat(paths))
            {
                string name = Path.GetFileNameWithoutExtension(reference);
                if (!byName.ContainsKey(name))
                    byName[name] = reference;
            }
            return byName.Values.Select(path => (MetadataReference)MetadataReference.CreateFromFile(path)).ToArray();
        }
    }
}
