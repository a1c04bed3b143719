/*
 * Builds the list of service and data-contract types to turn into JavaScript proxies, then hands
 * them to GenerateJavaScriptProxiesService.GenerateScripts. Generate picks the assemblies to scan
 * and which assemblies count as references. It then classifies each exported type as a service or
 * a data contract. AddServiceTypes follows each service's contract interfaces to the types its
 * operations use. AddDataType recursively collects those types into one shared list, which also
 * serves as the visited set.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;
using System.ServiceModel;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Utilities;

namespace ZenreLia.ServicesClients
{
    public sealed class JSServicesClientGenerator
    {
        public string[] AssemblyReferences { get; set; }
        public string OutputPath { get; set; }
        public string[] TargetAssemblies { get; set; }
        public string ModuleName { get; set; }
        
        /// <summary>
        /// With generateForCore, the generator's own assembly is scanned and nothing is excluded.
        /// Otherwise the listed target assemblies are scanned and the generator's own assembly
        /// becomes a reference, so its types are left out of the output.
        /// </summary>
        public void Generate(bool generateForCore)
        {
            Assembly[] assembliesToUse = null;
            Assembly[] referenceAssemblies = null;

            if (generateForCore)
            {
                assembliesToUse = new Assembly[] {
                    GetType().Assembly
                };
                referenceAssemblies = new Assembly[0];
            }
            else
            {
                referenceAssemblies = new Assembly[] {
                    GetType().Assembly
                };


                if (TargetAssemblies.IsNotEmpty())
                {
                    List<Assembly> targetAssemblies = new List<Assembly>();
                    foreach (string path in TargetAssemblies)
                    {
                        // Blank or missing paths are skipped silently, so the throw below only
                        // fires when no listed path loaded.
                        if (!string.IsNullOrWhiteSpace(path) && File.Exists(path))
                        {
                            targetAssemblies.Add(Assembly.LoadFrom(path));
                        }
                        
                    }
                    assembliesToUse = targetAssemblies.ToArray();
                }

                if (assembliesToUse.IsEmpty())
                {
                    throw new InvalidOperationException("No target assembly specified.");
                }
            }

            List<Type> objTypes = new List<Type>();
            List<Type> dataTypes = new List<Type>();
            foreach (Assembly assembly in assembliesToUse)
            {
                foreach (Type t in assembly.GetExportedTypes())
                {
                    // Abstract and open generic types cannot be described as concrete proxies, so
                    // they are ignored whether or not they carry the attributes.
                    if (t.IsAbstract || t.IsGenericType) { continue; }
                    AutoRegisterServiceAttribute registrationAttr = t.GetCustomAttributes<AutoRegisterServiceAttribute>(true).FirstOrDefault();
                    bool registeredType = registrationAttr != null;

                    // A type carrying AutoRegisterServiceAttribute is treated as a service even if
                    // it also has DataContractAttribute.
                    if (registeredType)
                    {
                        objTypes.Add(t);
                        AddServiceTypes(dataTypes, referenceAssemblies, t);
                    }
                    else if (t.GetCustomAttribute<DataContractAttribute>(true) != null)
                    {
                        AddDataType(dataTypes, referenceAssemblies, t);
                    }
                }
            }

            // For core output, no assembly list is passed and the flag is false; otherwise the
            // scanned assemblies are passed with the flag true.
            GenerateJavaScriptProxiesService.GenerateScripts(OutputPath, dataTypes, objTypes, generateForCore? null : assembliesToUse, !generateForCore, ModuleName);
        }

        /// <summary>
        /// Only interfaces marked ServiceContract are inspected, so public methods on the class
        /// itself that are not on a contract are ignored.
        /// </summary>
        internal static void AddServiceTypes(List<Type> dataTypes, IEnumerable<Assembly> references, Type serviceType)
        {
            IEnumerable<Type> contracts = (from t in serviceType.GetInterfaces()
                                           where t.GetCustomAttribute<ServiceContractAttribute>() != null
                                           select t).ToArray();
            foreach (Type contract in contracts)
            {
                ServiceKnownTypeAttribute[] types = contract.GetCustomAttributes<ServiceKnownTypeAttribute>(true).ToArray();
                foreach (ServiceKnownTypeAttribute attr in types)
                {
                    // The declaring type and method name are passed through, but the overload
                    // below does not use them.
                    AddDataType(dataTypes, references, attr.Type, attr.DeclaringType ?? contract, attr.MethodName);
                }
                IEnumerable<MethodInfo> operations = from mi in contract.GetMethods(BindingFlags.Public | BindingFlags.Instance)
                                                     where mi.GetCustomAttribute<OperationContractAttribute>() != null
                                                     select mi;
                foreach (MethodInfo mi in operations)
                {
                    // Void returns are skipped because AddDataType throws on null, and void
                    // carries no data anyway.
                    if (mi.ReturnType != typeof(void))
                    {
                        AddDataType(dataTypes, references, mi.ReturnType);
                    }
                    foreach (ParameterInfo p in mi.GetParameters())
                    {
                        AddDataType(dataTypes, references, p.ParameterType);
                    }
                }
            }
        }
        /// <summary>
        /// Skips a null Type, which can come from a known-type attribute that names a method
        /// instead of a type.
        /// </summary>
        internal static void AddDataType(List<Type> dataTypes, IEnumerable<Assembly> references, Type type, Type declaringType, string methodName)
        {
            if (type != null)
            {
                AddDataType(dataTypes, references, type);
            }
        }
        internal static void AddDataType(List<Type> dataTypes, IEnumerable<Assembly> references, Type type)
        {
            if (type == null) { throw new ArgumentNullException("type"); }
            // Only one level is unwrapped: an Order[] or a by-ref Order& parameter becomes Order,
            // but Order[][] becomes Order[].
            if (type.HasElementType)
            {
                type = type.GetElementType();
            }
            // The Contains check both removes duplicates and ends recursion on cyclic references,
            // such as a type with a member of its own type.
            if (type.Namespace == "System" || (type.Namespace != null && type.Namespace.StartsWith("System.")) || dataTypes.Contains(type))
            {
                return;
            }
            if (references != null && references.Contains(type.Assembly))
            {
                return;
            }
            // The type is added before its known types, members and base are visited, so a cycle
            // back to it returns at the Contains check.
            dataTypes.Add(type);
            KnownTypeAttribute[] knownTypes = type.GetCustomAttributes<KnownTypeAttribute>(true).ToArray();
            foreach (KnownTypeAttribute attr in knownTypes)
            {
                AddDataType(dataTypes, references, attr.Type, type, attr.MethodName);
            }
            MemberInfo[] members = type.GetMembers(BindingFlags.Public | BindingFlags.Instance);
            foreach (MemberInfo mem in members)
            {
                // Only public instance properties and fields marked DataMember are followed;
                // methods, events and unmarked members add nothing.
                if (!(mem is PropertyInfo || mem is FieldInfo))
                {
                    continue;
                }

                DataMemberAttribute dataAttrib = mem.GetCustomAttribute<DataMemberAttribute>();
                if (dataAttrib == null)
                {
                    continue;
                }

                Type memberType = mem is PropertyInfo ? ((PropertyInfo)mem).PropertyType : ((FieldInfo)mem).FieldType;
                AddDataType(dataTypes, references, memberType);
            }
            const bool includeBaseClasses = true;
            if (includeBaseClasses)
            {
                // The whole base chain is walked up to object, with each base filtered by the same
                // System and reference-assembly rules.
                if (type.BaseType != null && type.BaseType != typeof(object))
                {
                    AddDataType(dataTypes, references, type.BaseType);
                }
            }
        }

        
    }
}
