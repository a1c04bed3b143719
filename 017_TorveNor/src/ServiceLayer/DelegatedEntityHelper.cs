/*
 * Turns a type name and an array of DelegatedMember values into a compiled .NET type at run time,
 * then makes instances of it bound to an entity. BuildDelegatedType renders the embedded NVelocity
 * template with "name" and "properties", parses the output as C# 8 and compiles it in memory with
 * Roslyn against a fixed set of references. It then loads the assembly into the default load
 * context and looks up the generated type by name. Any compile error or exception is logged and
 * yields null. BuildDelegate takes a type returned by BuildDelegatedType and attaches the target
 * entity to a new instance.
 */
using TorveNor.Data.ORMapper;
using TorveNor.Utilities;
using Microsoft.CodeAnalysis;
using Microsoft.CodeAnalysis.CSharp;
using Microsoft.CodeAnalysis.Emit;
using NVelocity;
using NVelocity.App;
using NVelocity.Context;
using NVelocity.Runtime;
using NVelocity.Runtime.Log;
using System;
using System.ComponentModel;
using System.Collections.Concurrent;
using System.Collections.Immutable;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;
using System.Runtime.Loader;
using System.Text;
using System.Xml.Linq;

namespace TorveNor.ServiceLayer
{
    public static class DelegatedEntityHelper
    {
        /// <summary>
        /// The Velocity engine is created on the first BuildDelegatedType call and reused by later
        /// calls.
        /// </summary>
        private static VelocityEngine engine;

        public static Type BuildDelegatedType(string name, DelegatedMember[] members)
        {
            try
            {
                VelocityEngine engine;
                if (DelegatedEntityHelper.engine == null)
                {
                    engine = new VelocityEngine();
                    // NullLogSystem discards the engine's own log output, so template problems
                    // show up only as exceptions or as bad generated source.
                    engine.SetProperty(RuntimeConstants.RUNTIME_LOG_LOGSYSTEM, typeof(NullLogSystem).FullName);
                    engine.SetProperty(RuntimeConstants.FILE_RESOURCE_LOADER_PATH, Path.GetTempPath());
                    engine.Init();
                    DelegatedEntityHelper.engine = engine;
                }
                else
                {
                    engine = DelegatedEntityHelper.engine;
                }

                VelocityContext context = new VelocityContext();
                // The template sees the members under "properties" and the type name under "name".
                context.Put("properties", members);
                context.Put("name", name);

                StringBuilder results = new StringBuilder();
                StringWriter writer = new StringWriter(results);

                string content = TemplateGenerator.ExtractCode("TorveNor.ServiceLayer.DelegateTemplate.vm", typeof(DelegatedEntityHelper).Assembly);
                // Evaluate renders the template string into the writer, which fills results with
                // the generated C# source.
                engine.Evaluate(context, writer, "", content);

                var options = CSharpParseOptions.Default.WithLanguageVersion(LanguageVersion.CSharp8);

                var tree = CSharpSyntaxTree.ParseText(results.ToString(), options);

                var coreOptions = new CSharpCompilationOptions(OutputKind.DynamicallyLinkedLibrary,
                    false, // reportSuppressedDiagnostics
                    null, // moduleName
                    null, // mainTypeName
                    null, // scriptClassName
                    null, // usings
                    OptimizationLevel.Debug,
                    false, // checkOverflow
                    false, // allowUnsafe
                    null, // cryptoKeyContainer
                    null, // cryptoKeyFile
                    default(ImmutableArray<byte>), // cryptoPublicKey
                    default(bool?), // delaySign
                    Platform.AnyCpu,
                    ReportDiagnostic.Default,
                    4, // warningLevel
                    
                    null, // specificDiagnosticOptions
                    true, // concurrentBuild
                    false, // deterministic
                    null, // xmlReferenceResolver
                    null, // sourceReferenceResolver
                    null, // metadataReferenceResolver
                    null, // assemblyIdentityComparer
                    null, // strongNameProvider
                    false, // publicSign
                    MetadataImportOptions.Public, //metadataImportOptions            
                    NullableContextOptions.Disable);

                // This is the path of the assembly that defines System.Object, and its folder is
                // used to locate System.Runtime.dll.
                var netStandardPath = typeof(object).GetTypeInfo().Assembly.Location;

                var currentPath = System.IO.Directory.GetParent(netStandardPath);

                // The generated source can use only types from these assemblies, so new template
                // code needing another assembly needs an entry here.
                MetadataReference[] references =
                    new string[]{
                    netStandardPath,
                    typeof(System.Xml.Linq.Extensions).Assembly.Location,
                    typeof(DelegatedEntityHelper).Assembly.Location,
                    typeof(System.ComponentModel.BackgroundWorker).Assembly.Location,
                    typeof(System.Runtime.Serialization.DataContractAttribute).Assembly.Location,
                    $"{currentPath.FullName}{Path.DirectorySeparatorChar}System.Runtime.dll",
                }.Select(t => MetadataReference.CreateFromFile(t)).ToArray();

                // The "N" GUID format adds 32 hex digits without dashes, so building "Customer"
                // twice gives two distinct assembly names.
                var compilation = CSharpCompilation.Create($"{name}_{Guid.NewGuid():N}.dll").WithOptions(coreOptions).AddReferences(references).AddSyntaxTrees(new[] { tree });
                using (Stream stream = new MemoryStream())
                {
                    var compileResult = compilation.Emit(stream);
                    if (compileResult.Success)
                    {
                        // Emit leaves the stream positioned at its end, so it is rewound before
                        // the assembly is read back.
                        stream.Seek(0, SeekOrigin.Begin);
                        var assemblyLoadContext = System.Runtime.Loader.AssemblyLoadContext.Default;
                        var assembly = assemblyLoadContext.LoadFromStream(stream);
                        
                        // The template must declare exactly this full name: for name "Customer"
                        // the lookup is "TorveNor.ServiceLayer.GeneratedDelegateCustomer", and any
                        // other name gives null.
                        return assembly.GetType("TorveNor.ServiceLayer.GeneratedDelegate" + name);
                    }
                    else
                    {
                        log.Error(CodeCompiler.GetCodeCompilationErrors(compileResult.Diagnostics));
                        return null;
                    }
                }
            }
            catch (Exception ex)
            {

                // Exceptions end in the same null result as a failed compile, so callers must
                // check for null.
                log.Exception(ex);
                return null;
            }
        }
        static Log log = new Log("DelegatedEntityHelper");

        /// <summary>
        /// t needs a public parameterless constructor and must implement IGeneratedDelegate, as
        /// BuildDelegatedType's output is expected to.
        /// </summary>
        public static object BuildDelegate(Type t, IDelegatedEntity entity)
        {
            IGeneratedDelegate newObject = (Activator.CreateInstance(t) as IGeneratedDelegate);
            newObject.SetTarget(entity);
            return newObject;
        }
    }
}
