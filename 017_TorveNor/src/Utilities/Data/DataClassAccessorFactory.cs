/*
 * Hands out per-type accessors that read and write an object's data members by name, and prefers a
 * class compiled at run time over reflection. A lookup first checks four thread-static slots of
 * recently used accessors, then a process-wide dictionary. A type not yet known gets a
 * reflection-based general accessor at once. For public ORM entities and data-contract types, a
 * queued background job also builds C# source from a Velocity template, compiles it in memory and
 * stores the result. The job points any registered general accessor at the compiled one, so
 * callers that already hold it switch over.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text;
using NVelocity;

namespace TorveNor.Utilities.Data
{
    public static class DataClassAccessorFactory
    {
        private static Log log = new Log("AccessorGenerator");
        /// <summary>
        /// Shared by all threads and the background compile jobs. Each target type maps to its
        /// accessor, which starts as a general accessor and may later be replaced by a compiled
        /// one.
        /// </summary>
        private static ConcurrentDictionary<Type, IDataClassAccessorBase> items = new ConcurrentDictionary<Type, IDataClassAccessorBase>();

        /// <summary>
        /// Each thread keeps its own four-slot list of the accessors it most recently found in the
        /// dictionary, newest in the first slot. The slots start null on every thread, and the
        /// oldest entry drops out when another is promoted.
        /// </summary>
        [ThreadStatic]
        private static IDataClassAccessorBase first;
        [ThreadStatic]
        private static IDataClassAccessorBase second;
        [ThreadStatic]
        private static IDataClassAccessorBase third;
        [ThreadStatic]
        private static IDataClassAccessorBase forth;

        /// <summary>
        /// Typed form of the lookup. When the setting is off, the null result passes through the
        /// cast, so callers must handle null.
        /// </summary>
        public static IDataClassAccessor<T> GetDataAccessor<T>()
        {
            return (IDataClassAccessor<T>)GetDataAccessor(typeof(T));
        }

        public static IDataClassAccessorBase GetDataAccessor(Type tt)
        {
            // With the setting off, no accessor is built or cached and callers get null.
            if (!TorveNor.ServiceLayer.Settings.GetSettings().OptimizeDataMemberAccess)
            {
                return null;
            }
            // The slots are checked before the dictionary, so repeated lookups of the same few
            // types on one thread skip the concurrent dictionary.
            if (first != null && first.TargetType == tt)
            {
                return first;
            }
            if (second != null && second.TargetType == tt)
            {
                return second;
            }
            if (third != null && third.TargetType == tt)
            {
                return third;
            }
            if (forth != null && forth.TargetType == tt)
            {
                return forth;
            }

            IDataClassAccessorBase target = null;
            if (items.TryGetValue(tt, out target))
            {
                if (target.TargetType != tt)
                {
                    //Something went wrong.
                    return null;
                }
                // The hit moves to the front: each slot shifts down one and the old fourth entry
                // is dropped. Example: slots A,B,C,D and a hit on E leave E,A,B,C. A slot keeps
                // the instance it was given, so a slot that holds a general accessor reaches the
                // compiled code through that accessor's Target.
                forth = third;
                third = second;
                second = first;
                first = target;
                return target;
            }
            // Only public types that derive from the ORM base entity or carry DataContract are
            // queued for compilation. The job runs later on the thread-job queue, and this call
            // does not wait for it.
            if (tt.IsPublic && (typeof(TorveNor.Data.ORMapper.BaseORMEntity).IsAssignableFrom(tt) || tt.GetCustomAttribute<System.Runtime.Serialization.DataContractAttribute>() != null))
            {
                ThreadJobService.AddToQueue(DateUtilities.Now(), new DefaultThreadJob(() =>
                {
                    // If Generate throws, neither assignment below runs, and the general accessor
                    // stays in use.
                    var td = Generate(tt);
                    IDataClassAccessorBase tempAccessor;
                    // Forwarding the registered general accessor to the compiled one covers
                    // callers that still hold the general instance.
                    if (items.TryGetValue(tt, out tempAccessor) && tempAccessor is IGeneralDataAccessor)
                    {
                        (tempAccessor as IGeneralDataAccessor).Target = td;
                    }
                    items[tt] = td;
                })
                );
            }
            // This point is reached only on a dictionary miss, so target is null here, and a fresh
            // general accessor is built for the closed generic type.
            if (target == null)
            {
                target = Activator.CreateInstance(typeof(GeneralDataClassAccessor<>).MakeGenericType(tt)) as IDataClassAccessorBase;
            }
            // The new accessor does not go into the thread slots. The next lookup finds it in the
            // dictionary and promotes it then.
            items[tt] = target;
            return target;
        }

        /// <summary>
        /// Fills the template context from the type's names and its qualifying members, renders the
        /// accessor source, and compiles it against every loaded assembly that has a file on disk.
        /// </summary>
        internal static IDataClassAccessorBase Generate(Type t)
        {
            VelocityContext temp = new VelocityContext();
            temp.Put("TypeName", t.FullName);
            temp.Put("ShortTypeName", t.Name);
            // Tells the template whether the target implements IDataAccessorSetFast.
            temp.Put("IsAccessorPattern", (typeof(IDataAccessorSetFast).IsAssignableFrom(t)));
            temp.Put("Namespace", t.Namespace);

            DataMemberAccessor[] members = DataUtilities.GetDataMemberAccessorsForClass(t, true, true);
            List<GenerationType> types = new List<GenerationType>();
            foreach(DataMemberAccessor accessor in members)
            {
                // Keeps members that are writable, have a public getter and setter, and have a
                // public data type whose full name has no '[', apostrophe or '='. This drops array
                // types such as System.Int32[].
                if (accessor.CanWrite && accessor.IsGetPublic && accessor.IsSetPublic && accessor.DataType.IsPublic && !accessor.DataType.FullName.Contains("[") && !accessor.DataType.FullName.Contains("'") && !accessor.DataType.FullName.Contains("="))
                {
                    GenerationType gt = new GenerationType();
                    gt.Name = accessor.Name;
                    gt.TypeName = accessor.DataType.FullName;
                    // Primitives and enums are value types too, so this flag equals
                    // DataType.IsValueType.
                    gt.IsValueType = accessor.DataType.IsPrimitive || accessor.DataType.IsValueType || accessor.DataType.IsEnum;
                    // For a nullable type, the template gets the underlying type's full name and
                    // value-type flag.
                    if (TypeExtensions.IsNullable(accessor.DataType))
                    {
                        Type temp1 = Nullable.GetUnderlyingType(accessor.DataType);
                        gt.TypeName = temp1.FullName;
                        gt.IsValueType = temp1.IsPrimitive || temp1.IsValueType || temp1.IsEnum;
                    }
                    // The member name's string hash code in this process, passed to the template
                    // as text.
                    gt.HashCodeValue = accessor.Name.GetHashCode().ToString();
                    types.Add(gt);
                }
            }
            temp.Put("Values", types.ToArray());
           
            var source = TemplateGenerator.GetCodeFromTemplate(temp, "TorveNor.Design.Flow.Template.AccessorGenerator.vm");

            // Dynamic, location-less and unloaded assemblies are left out, because the compiler
            // takes references by file path.
            string[] assemblies = TypeUtilities.GetAssemblies().Where(ass => !ass.IsDynamic && !string.IsNullOrEmpty(ass.Location) && !TypeUtilities.IsUnloadedAssembly(ass)).Select(ass1 => ass1.Location).ToArray();

            // The generated class is found by name and built with its parameterless constructor.
            // Example: a type named Order yields OrderDataClassAccessor.
            return (IDataClassAccessorBase)Activator.CreateInstance(CompileClass(t.Name + "DataClassAccessor",assemblies,source));

        }

        /// <summary>
        /// Compiles in memory with CodeDOM, with temp files in the shared compiler directory that
        /// are not kept. On any compile error, the full source and each error's text, line and
        /// column are logged at info level, then thrown as LoggedException. A failure while finding
        /// the type comes back wrapped in ApplicationException.
        /// </summary>
        private static Type CompileClass(string resultingTypeName, string[] assembliesReferences, string source)
        {
            var provider = new Microsoft.CSharp.CSharpCodeProvider();
            using (provider)
            {
                //compiling
                var compilerParams = new System.CodeDom.Compiler.CompilerParameters();

                compilerParams.IncludeDebugInformation = false;
                compilerParams.GenerateExecutable = false;
                compilerParams.TempFiles = new System.CodeDom.Compiler.TempFileCollection(CodeCompiler.GetTempDirectory(), false);

                compilerParams.GenerateInMemory = true;
                foreach (var f in assembliesReferences)
                {
                    compilerParams.ReferencedAssemblies.Add(f);
                }

                compilerParams.TreatWarningsAsErrors = false;
                var results = provider.CompileAssemblyFromSource(compilerParams, source);
                if (results.Errors.HasErrors)
                {
                    StringBuilder builder = new StringBuilder();
                    builder.AppendLine("Error compiling accessor class source code");
                    builder.AppendLine(source);
                    foreach (System.CodeDom.Compiler.CompilerError error in results.Errors)
                    {
                        builder.AppendFormat("{0}, Line {1} Column {2}\r\n", error.ErrorText, error.Line, error.Column);
                    }
                    log.Info(builder.ToString());
                    throw new LoggedException(builder.ToString());
                }
                try
                {
                    return FindType(results.CompiledAssembly, resultingTypeName);
                }
                catch(Exception e)
                {
                    throw new ApplicationException("Failed to load generated type",e);
                }
            }
        }


        /// <summary>
        /// Returns the first type in the assembly whose short name matches. When none matches it
        /// returns null, and CreateInstance in Generate then throws.
        /// </summary>
        private static Type FindType(Assembly ass, string resultingTypeName)
        {

            foreach (Type t in TorveNor.Utilities.TypeUtilities.GetAllTypes(ass, true))
            {
                if (t.Name == resultingTypeName)
                {
                    return t;
                }
            }
            return null;
        }
    }
}
