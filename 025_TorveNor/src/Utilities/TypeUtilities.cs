using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Reflection.Emit;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Json;
using System.Xml.Schema;
using System.Diagnostics.CodeAnalysis;
using TorveNor.Utilities.Data;
using TorveNor.ServiceLayer;

namespace TorveNor.Utilities
{
    /// <summary>
    /// Static helpers for resolving runtime types by name, scanning loaded assemblies and
    /// converting values between types. Lookups go through shared caches in DataCaches, and those
    /// caches are cleared whenever a new assembly loads.
    /// </summary>
    public static class TypeUtilities
    {
        private static Log log = new Log(typeof(TypeUtilities));

        public static Type[] GetGenericTypeAttributes(Type type)
        {
            // Open definitions such as List<> and non-generic types both yield an empty array, so
            // callers cannot tell them apart by the result alone.
            if (!type.IsGenericType || type.IsGenericTypeDefinition)
            {
                return Type.EmptyTypes;
            }
            else
            {
                Type[] retValue;
                retValue = type.GetGenericArguments();
                return retValue;
            }
        }

        /// <summary>
        /// Keyed by the requested type. A null value records a type already checked and found not
        /// list-like, so repeat calls skip the base-type walk.
        /// </summary>
        private static ConcurrentDictionary<Type, Type> checkedArrayHandling = new ConcurrentDictionary<Type, Type>();

        /// <summary>
        /// Check for any type that can be treated like an array - that is, it is an array type
        /// or it is an object that is a list of things.  This also returns the "non list type"
        /// of the type.
        /// </summary>
        /// <param name="type"></param>
        /// <returns>The directly list-able type, in the case of list objects, and the array type in the case of an array</returns>
        public static bool ShouldTreatAsArray(Type type)
        {
            Type dummy = null;
            return ShouldTreatAsArray(type, out dummy);
        }

        /// <summary>
        /// Check for any type that can be treated like an array - that is, it is an array type
        /// or it is an object that is a list of things.  This also returns the "non list type"
        /// of the type.
        /// </summary>
        /// <param name="type"></param>
        /// <param name="elementType">The directly list-able type, in the case of list objects, and the array type in the case of an array</param>
        /// <returns></returns>
        public static bool ShouldTreatAsArray(Type type, out Type elementType)
        {
            // A cached null means "not an array". Returning elementType != null keeps the cached
            // result and the out value consistent.
            if (checkedArrayHandling.TryGetValue(type, out elementType))
                return elementType != null;

            // Is it a real array?
            if (type.IsArray)
            {
                elementType = type.GetElementType();
                checkedArrayHandling[type] = elementType;
                return true;
            }

            // Is it an object that is a list containing some type of objects?
            for (Type t = type; t != null; t = t.BaseType)
            {
                if (t.IsGenericType)
                {
                    Type[] args = t.GetGenericArguments();
                    if (args.IsNotEmpty())
                    {
                        // elementType is set before the IList<T> check. If no base type matches,
                        // it is reset to null below, so a failed candidate never leaks out.
                        elementType = args[0];
                        Type lType = typeof(IList<>).MakeGenericType(elementType);
                        if (lType.IsAssignableFrom(t))
                        {
                            checkedArrayHandling[type] = elementType;
                            return true;
                        }
                    }
                }
            }

            elementType = null;
            // Negative results are cached too, so a type that is not a list is only inspected
            // once.
            checkedArrayHandling[type] = null;
            return false;
        }

        /// <summary>
        /// Convert a list object or an array to an array
        /// </summary>
        /// <param name="o"></param>
        /// <returns></returns>
        /// <exception cref="Exception"></exception>
        public static Array ConvertGenericToArray(object o)
        {
            if( o is Array )
            {
                return (Array)o;
            }
            else if( o is IList )
            {
                Type elementType = null;
                // find the element type of the generic list
                for (Type genericInterface = o.GetType(); genericInterface != null; genericInterface = genericInterface.BaseType)
                {
                    // This takes the first generic argument of the nearest generic type in the
                    // base chain. For a Dictionary<K,V> that also implements IList, it would be K.
                    if (genericInterface.GetGenericArguments() != null && genericInterface.GetGenericArguments().Count() != 0)
                    {
                        elementType = genericInterface.GetGenericArguments()[0];
                    }
                    if (elementType != null)
                    {
                        break;
                    }
                }

                if (elementType == null)
                {
                    // try to find a get item indexer
                    var itemProp = o.GetType().GetProperty("Item");
                    if (itemProp != null)
                        elementType = itemProp.PropertyType;
                }

                if (elementType == null)
                {
                    // An unknown list type (neither an array nor an IList) reaches the throw at
                    // the end of the method.
                    throw new Exception("could not find type of list " + o.GetType());
                }

                IList l = o as IList;
                ArrayList al = new ArrayList();
                foreach (object item in l)
                {
                    al.Add(item);
                }

                // ToArray(elementType) throws InvalidCastException if any item is not of
                // elementType.
                return al.ToArray(elementType);
            }

            throw new Exception(o.GetType() + " could not be converted to array");
        }

        /// <summary>
        /// Convert an array to a generic instance of the list type
        /// </summary>
        public static object ConvertArrayToGenericType(Array value, Type targetType)
        {
            // An interface cannot be instantiated, so IList<T> is satisfied with a concrete
            // List<T>.
            if (targetType.IsGenericType && targetType.GetGenericTypeDefinition() == typeof(IList<>))
            {
                Type genericType = typeof(List<>).MakeGenericType(targetType.GetGenericArguments()[0]);
                object list = Activator.CreateInstance(genericType);
                foreach (object obj in value)
                {
                    (list as IList).Add(obj);
                }
                return list;
            }
            else if( ShouldTreatAsArray(targetType) )
            {
                // This requires a public parameterless constructor, and an array type would fail
                // here. Arrays and concrete list classes otherwise both pass ShouldTreatAsArray.
                object item = Activator.CreateInstance(targetType);
                foreach (object obj in value)
                {
                    (item as IList).Add(obj);
                }
                return item;
            }

            throw new Exception(value.GetType() + " could not be converted to generic type");
        }


        public static Type[] GetAllTypes(this Assembly ass, bool throwAssemblyOnNoLoad = true)
        {
            // Reading Location can throw for in-memory assemblies. A null location simply skips
            // the code-bucket and load-error bookkeeping below.
            string location = null;
            try
            {
                location = ass.Location;
            }
            catch { }

            try
            {
                Type[] allTypes = ass.GetTypes();
                // For generated code-bucket assemblies, each type's property types are resolved
                // eagerly. Types whose properties fail to load are dropped, rather than failing
                // later for callers.
                if (location != null && location.Contains("GeneratedCodeBuckets"))
                {
                    List<Type> badTypes = allTypes.ToList();
                    List<string> badTypeMessages = new List<string>();
                    foreach (Type type in allTypes)
                    {
                        try
                        {
                            PropertyInfo[] properties = type.GetProperties();

                            foreach (PropertyInfo prop in properties)
                            {
                                // Reading PropertyType is what forces resolution of the property's
                                // type. The value itself is not used.
                                Type t = prop.PropertyType;
                            }
                        }
                        catch (Exception e)
                        {

                            log.Error("Invalid Properties On Type : "+type.Name+" "+e.Message);
                            badTypeMessages.Add("Invalid Properties On Type : " + type.Name + " " + e.Message);
                            badTypes.Remove(type);
                        }
                    }

                    if (location != null)
                    {
                        if (badTypeMessages.Count > 0)
                        {
                            // Load errors for the generated assembly are stored under one fixed
                            // key, so each scan replaces the previous scan's messages. A clean
                            // scan removes the entry.
                            loadErrors["General.CodeBuckets.dll"] = badTypeMessages.ToArray();
                        }
                        else
                        {
                            string[] nullStrings = null;
                            loadErrors.TryRemove("General.CodeBuckets.dll", out nullStrings);
                        }
                    }
                    

                    return badTypes.ToArray();
                }

                return allTypes;
            }
            catch (ReflectionTypeLoadException reflectionTypeLoadException)
            {
                if (reflectionTypeLoadException.LoaderExceptions != null)
                {
                    Array.ForEach(reflectionTypeLoadException.LoaderExceptions, le => log.Error(le, "Type Load Error"));
                }

                if (string.IsNullOrEmpty(location) == false && reflectionTypeLoadException.LoaderExceptions != null)
                {
                    // record the errors that may be caused by having odd assemblies around that are failing to 
                    // load.
                    loadErrors[location] = reflectionTypeLoadException.LoaderExceptions.Select(e => e.Message).ToArray();
                }

                // The exception's Types array holds null for every type that failed to load. Only
                // the types that loaded are returned.
                return reflectionTypeLoadException.Types.Where(t => t != null).ToArray();
            }
        }

        public static void RenameType(string oldTypeName, string newTypeName)
        {
            // The old name is matched against TypeName.FullNameWithoutAssembly in
            // FindTypeByFullName, so it should be given without an assembly qualifier.
            DataCaches.RenamedTypes[oldTypeName] = newTypeName;
        }

        /// <summary>
        /// Give a file path for in ass assembly and return whether or not it is in an assembly we have unload/removed
        /// </summary>
        /// <param name="path"></param>
        public static bool IsUnloadedAssembly(string path)
        {
            return DataCaches.UnloadedAssemblies.Any(asm => asm.Location == path);
        }

        /// <summary>
        /// return whether or not an assembly we are checking is known to be unloaded assembly by looking it up in the list
        /// we have collected
        /// </summary>
        /// <param name="assembly"></param>
        public static bool IsUnloadedAssembly(this Assembly assembly)
        {
            // Any non-dynamic code-bucket assembly other than the current generated one counts as
            // unloaded, whether or not it was added to UnloadedAssemblies.
            if (!assembly.IsDynamic && assembly.FullName.Contains("GeneratedCodeBuckets.") && assembly != _currentGeneratedAssembly)
                return true;

            return  DataCaches.UnloadedAssemblies.Contains(assembly);
        }

        private static bool ReferencesUnloadedAssembly(Type type)
        {
            if (IsUnloadedAssembly(type.Assembly))
                return true;
            else if (type.IsGenericType)
            {
                // Generic types are checked recursively. For example, List<X> counts as unloaded
                // if X's assembly is unloaded, even though List<> itself is in mscorlib.
                return IsUnloadedAssembly(type.GetGenericTypeDefinition().Assembly) 
                || type.GetGenericArguments().Any(t => ReferencesUnloadedAssembly(t));
            }

            return false;
        }

        /// <summary>
        /// Finds all public types that are decorated with a particular attribute.
        /// </summary>
        /// <param name="attributeType"></param>
        /// <returns></returns>
        public static Type[] FindAllPublicTypeWithAttribute(Type attributeType)
        {
            Type[] types = null;
            // Results are cached per attribute type. A later AssemblyLoad clears caches through
            // DataUtilities.ClearCaches.
            if (DataCaches.TypesWithAttribute.TryGetValue(attributeType, out types))
                return types;

            Assembly[] assemblies = GetAssemblies();

            List<Type> retValue = new List<Type>();
            foreach (Assembly ass in assemblies)
            {
                try
                {
                    foreach (Type t in GetAllTypes(ass, false))
                    {
                        // inherit: true, so subclasses of a decorated class are also returned.
                        object[] atts = t.GetCustomAttributes(attributeType, true);
                        if (atts.Length > 0)
                        {
                            retValue.Add(t);
                        }
                    }
                }
                catch (ReflectionTypeLoadException ex)
                {
                    new Log("Utilities").Error(ex, String.Format("cannot get types from assembly '{0}'", ass));
                }
            }
            DataCaches.TypesWithAttribute[attributeType] = retValue.ToArray();
            return retValue.ToArray();
        }

        /// <summary>
        /// Finds all public types that implement (have a matching base type) a particular type.
        /// </summary>
        /// <param name="baseType"></param>
        /// <returns></returns>
        public static Type[] FindAllPublicTypes(this Type baseType)
        {
            return FindAllPublicTypes(baseType, true);
        }

        /// <summary>
        /// Finds all public types that match the base type.
        /// </summary>
        /// <param name="baseType"></param>
        /// <param name="excludeAbstract">False excludes abstract classes.</param>
        /// <returns></returns>
        public static Type[] FindAllPublicTypes(Type baseType, bool excludeAbstract)
        {
            Type[] retValue = null;
            // This is the fast path before assemblies are enumerated. It relies on the
            // AssemblyLoad handler clearing caches when assemblies change.
            if (excludeAbstract && DataCaches.BaseTypes.TryGetValue(baseType, out retValue))
                return retValue;

            Assembly[] assemblies = GetAssemblies();
            // If the assembly count changed, every cached base-type result may be incomplete, so
            // the whole cache is dropped, not just this key.
            if (assemblies.Length == DataCaches.BaseTypeAssemblyCount)
            {
                if (excludeAbstract && DataCaches.BaseTypes.TryGetValue(baseType, out retValue))
                    return retValue;
            }
            else
            {
                DataCaches.BaseTypes.Clear();
                DataCaches.BaseTypeAssemblyCount = assemblies.Length;
            }
            List<Type> types = new List<Type>();
            foreach (Assembly ass in assemblies)
            {
                try
                {
                    foreach (Type t in GetAllTypes(ass, false))
                    {
                        // The cache key is baseType alone, so only results with excludeAbstract
                        // set are cached and read back.
                        if ((!t.IsAbstract || !excludeAbstract) && !t.IsArray && baseType.IsAssignableFrom(t) )
                        {
                            types.Add(t);
                        }
                    }
                }
                catch (ReflectionTypeLoadException ex)
                {
                    new Log("Utilities").Error(ex, String.Format("cannot get types from assembly '{0}'", ass));
                }
            }
            retValue = types.ToArray();
            if (excludeAbstract)
                DataCaches.BaseTypes[baseType] = retValue;
            return retValue;
        }

        /// <summary>
        /// Finds all public types that match the base type; with referencedAssemblies the assemblies
        /// that the loaded ones reference are loaded first, so their types are found too.
        /// </summary>
        public static Type[] FindAllPublicTypes(Type baseType, bool excludeAbstract, bool referencedAssemblies)
        {
            if (referencedAssemblies)
            {
                foreach (Assembly ass in GetAssemblies())
                {
                    foreach (AssemblyName name in ass.GetReferencedAssemblies())
                    {
                        try
                        {
                            Assembly.Load(name);
                        }
                        catch (Exception ex)
                        {
                            new Log("Utilities").Error(ex, String.Format("cannot load assembly '{0}'", name));
                        }
                    }
                }
            }
            return FindAllPublicTypes(baseType, excludeAbstract);
        }

        /// <summary>
        /// Returns all numeric types defined within the .Net framework.
        /// </summary>
        public static Type[] AllNumericTypes
        {
            get;
        } = new Type[] { typeof(byte), typeof(sbyte), typeof(float), typeof(short), typeof(int), typeof(long), typeof(ushort), typeof(uint), typeof(ulong), typeof(decimal), typeof(double) };

        /// <summary>
        /// Determines whether or not a type is numeric.
        /// </summary>
        /// <param name="type">The type to check.</param>
        /// <returns>True if the type is numeric; otherwise false.</returns>
        public static bool IsNumeric(Type type)
        {
            // bool and char are not in AllNumericTypes, so they count as non-numeric.
            // Nullable<int> also returns false.
            return AllNumericTypes.Any(t => t == type);
        }

        /// <summary>
        /// Determines whether or not a type is a real numeric type. (Ie; A non integer type).
        /// </summary>
        /// <param name="type"></param>
        /// <returns>True if the type is not a whole number; otherwise false.</returns>
        public static bool IsRealNumeric(Type type)
        {
            return type == typeof(decimal) || type == typeof(float) || type == typeof(double);
        }

        /// <summary>
        /// Determines whether or not a type is simple.
        /// Simple types are; string, primitives, value types, datetime, datespan, enumeration.
        /// </summary>
        /// <param name="type">The type to check.</param>
        /// <returns>True if the type is simple; otherwise false.</returns>
        public static bool IsSimpleType(Type type)
        {
            // IsValueType already covers primitives, DateTime, TimeSpan, enums and every struct,
            // so any struct counts as simple.
            return type == typeof(string) || type.IsPrimitive || type.IsValueType || type == typeof(DateTime) || type == typeof(TimeSpan) || type.IsEnum;
        }

        /// <summary>
        /// Converts an object from one type to another.
        /// </summary>
        /// <param name="value"></param>
        /// <param name="conversionType"></param>
        /// <returns></returns>
        [Obsolete("Do not use this method, call ChangeTypeWithMessage instead.")]
        public static object ChangeType(object value, Type conversionType)
        {
            return ChangeTypeWithMessage(value, conversionType);
        }

        /// <summary>
        /// Converts an object from one type to another, and allows a custom error message to be passed in.
        /// </summary>
        /// <param name="value">The object to convert.</param>
        /// <param name="conversionType">The type to convert to.</param>
        /// <param name="infoMessage">The contextual error message.</param>
        /// <param name="mergeParms">The parameters used to merge into the custom info message.</param>
        public static object ChangeTypeWithMessage(object value, Type conversionType, string infoMessage = null, params object[] mergeParms)
        {
            if (value == null)
                return null;

            // Types are the same or value can be directly assigned to conversion type
            if (value.GetType() == conversionType || conversionType.IsAssignableFrom(value.GetType()))
                return value;

            try
            {
                // Conversion type is nullable but has value defined
                if (conversionType.IsGenericType && conversionType.GetGenericTypeDefinition().Equals(typeof(Nullable<>)))
                {
                    if (value == null)
                    {
                        return null;
                    }

                    // From here on, the conversion targets the underlying type. For example,
                    // converting "5" to int? becomes converting "5" to int.
                    NullableConverter converter = new NullableConverter(conversionType);
                    conversionType = converter.UnderlyingType;
                }

                // If the conversion type is an array with the members being of a simple type and the value is an array, map one to another.
                if (value.GetType().IsArray && typeof(IConvertible).IsAssignableFrom(conversionType.GetInnerType()))
                {
                    ArrayList arrayList = new ArrayList();
                    foreach (object val in (value as Array))
                    {
                        arrayList.Add(Convert.ChangeType(val, conversionType.GetInnerType()));
                    }
                    return arrayList.ToArray(conversionType.GetInnerType());
                }

                // The value is an array of one type, and the conversion type is an array of a different type, use another call to change type to map them correctly.
                if (value.GetType().IsArray && value.GetType().GetInnerType() != conversionType.GetInnerType())
                {
                    ArrayList arrayList = new ArrayList();
                    foreach (object val in (value as Array))
                    {
                        // Elements that are not IConvertible are converted recursively, one
                        // element at a time.
                        arrayList.Add(ChangeType(val, conversionType.GetInnerType()));
                    }
                    return arrayList.ToArray(conversionType.GetInnerType());
                }

                // Conversion type is an enum but the value is a letiable of type string.
                if (conversionType.IsEnum && value is string)
                {
                    // Enum.Parse is case-sensitive here and throws on unknown names.
                    return Enum.Parse(conversionType, value as string);
                }

                // Value cannot be directly assigned to conversion type but is primative OR implements IConvertible
                if (conversionType.IsPrimitive || value is IConvertible)
                {
                    return Convert.ChangeType(value, conversionType);
                }

                //if the assembly names are different and the name of the types are the same. The conversion below will not work, we need to serialize and then deserialize into the conversion type
                if (value.GetType().Name != conversionType.Name)
                    throw new Exception( string.Format("Cannot convert from {0} to {1}", value.GetType().Name, conversionType.Name));

                using (MemoryStream ms = new MemoryStream()) // memory stream to serialize the actual object into
                {
                    // The value is written with its own contract and read back with the target
                    // contract. Data contract names and namespaces must therefore match for the
                    // fields to carry over.
                    DataContractSerializer ser = new DataContractSerializer(value.GetType());
                    ser.WriteObject(ms, value); // Serialize object data

                    DataContractSerializer dSer = new DataContractSerializer(conversionType);

                    return dSer.ReadObject(new MemoryStream(ms.ToArray())); // deserialize and return object
                }
            }
            catch (Exception e)
            {
                // With no infoMessage, the original exception is rethrown unchanged and keeps its
                // stack trace.
                if (string.IsNullOrEmpty(infoMessage))
                {
                    // This exception is much more informative than building a custom one
                    // since it accounts for extra information that cannot be easily obtained like the current conversion attempt.
                    throw;
                }

                if (mergeParms != null)
                {
                    // infoMessage is used as a format string. Braces in it without matching
                    // mergeParms make string.Format throw.
                    throw new Exception(string.Format(infoMessage, mergeParms), e);
                }

                throw new Exception(infoMessage, e);
            }
        }

        public static Assembly[] GetAssemblies()
        {
            /// getting existing assembly list is extremely expensive  (we are talking orders of milliseconds)
            /// so if it hasn't changed, return what we have
            Assembly[] newAssemblies = AppDomain.CurrentDomain.GetAssemblies();
            Assembly[] retValue = DataCaches.AssemblyList;
            // The cache is valid only while the domain's assembly count is unchanged. A load
            // followed by an unload of equal size would go unnoticed.
            if (retValue != null && DataCaches.AssemblyCount == newAssemblies.Length)
                return retValue;

            lock (assemblyLockObject)
            {
                // grab assemblies again inside lock so you don't grab stale list - think of it like
                // double checked locking optimization
                newAssemblies = AppDomain.CurrentDomain.GetAssemblies();
                retValue = DataCaches.AssemblyList;
               
                if (retValue != null && DataCaches.AssemblyCount == newAssemblies.Length)
                    return retValue;
               
                // The count is stored before the list is built. A reader outside the lock may
                // briefly see the new count with the old list.
                DataCaches.AssemblyCount = newAssemblies.Length;

                if (DataCaches.UnloadedAssemblies.Length > 0)
                {
                    // make sure we aren't grabbing assemblies that have been removed from the app domain, but still exist
                    // because have types that are in the app domain (like delegate types)
                    newAssemblies = newAssemblies.Where(asm => IsUnloadedAssembly(asm) == false).ToArray(); 
                }

                // however, if we are tracking unloaded assemblies, make sure we still return them (or at least their new equivalents) and don't drop them (this can happen during a rebuild)
                foreach( Assembly ass in DataCaches.UnloadedAssemblies.Reverse().ToArray())
                {
                    // is the old (unloaded) assembly in the new list? 
                    Assembly sameAss = newAssemblies.FirstOrDefault(a => a.FullName == ass.FullName);
                    if (sameAss == null)
                    {
                        log.Error("we have a removed assembly that has no counterpart in the assembly list. " + ass.FullName + "  this should not happen.");
                        // if not, keep it around so that we type check properly
                        newAssemblies = newAssemblies.Concat(new[] { ass }).ToArray();

                        // also, remove it from the unloaded assemblies list so we don't duplicate it because no longer needed
                        try
                        {
                            var unloadedList = DataCaches.UnloadedAssemblies.ToList();
                            unloadedList.Remove(ass);
                            DataCaches.UnloadedAssemblies = unloadedList.ToArray();
                        }
                        catch { }
                    }
                }

                // Non-GAC assemblies come first, so application types win over framework types
                // with the same full name. OrderBy is stable, so order is otherwise preserved.
                retValue = newAssemblies
                    .OrderBy(a => a.GlobalAssemblyCache ? 1 : 0)
                    .ToArray();

                DataCaches.AssemblyList = retValue;
            }

            return retValue;
        }

        /// <summary>
        /// Copies the values into an array whose element type is the native type of the given
        /// type, so a list collected as objects can be handed on as a typed list.
        /// </summary>
        public static Array ToTypedArray(this IEnumerable<object> values, TorveNor.Design.Flow.Mapping.DecisionsType type)
        {
            List<object> list = values == null ? new List<object>() : values.ToList();
            Array result = Array.CreateInstance(TorveNor.Design.Flow.Mapping.DecisionsTypeExtensions.GetNativeType(type), list.Count);
            for (int i = 0; i < list.Count; i++)
            {
                result.SetValue(list[i], i);
            }
            return result;
        }

        /// <summary>
        /// Makes an instance of the type with its parameterless constructor and returns what func
        /// gives for it as an I.
        /// </summary>
        public static R InvokeInstanceFunc<I, R>(this Type type, Func<I, R> func)
        {
            if (type == null)
            {
                throw new ArgumentNullException("type");
            }
            return func((I)Activator.CreateInstance(type));
        }

        /// <summary>
        /// Finds a type by its full name.
        /// </summary>
        /// <param name="typeName">The full name of the type.</param>
        /// <returns></returns>
        public static Type FindTypeByFullName(this string typeName, bool throwExceptionOnNullTypeName = true)
        {
            if (typeName == null && throwExceptionOnNullTypeName == false)
                return null;
            if (typeName == null)
                throw new ArgumentNullException("typeName");

            Type retValue = null;
            // Names with no dot get C# keyword aliases checked first. These are never cached, and
            // some names, such as "String" and "DateTime", are accepted without their namespace.
            if (!typeName.Contains('.'))
            {
                switch (typeName)
                {
                    case "int":
                        return typeof(int);
                    case "uint":
                        return typeof(uint);
                    case "short":
                        return typeof(short);
                    case "ushort":
                        return typeof(ushort);
                    case "sbyte":
                        return typeof(sbyte);
                    case "byte":
                        return typeof(byte);
                    case "long":
                        return typeof(long);
                    case "ulong":
                        return typeof(ulong);
                    case "bool":
                        return typeof(bool);
                    case "string":
                        return typeof(string);
                    case "String":
                        return typeof(string);
                    case "char":
                        return typeof(char);
                    case "double":
                        return typeof(double);
                    case "decimal":
                        return typeof(decimal);
                    case "float":
                        return typeof(float);
                    case "DateTime":
                        return typeof(DateTime);
                    case "object":
                        return typeof(object);

                    // Covers Nullable<T> value types.
                    case "int?":
                        return typeof(Nullable<int>);
                    case "uint?":
                        return typeof(Nullable<uint>);
                    case "short?":
                        return typeof(Nullable<short>);
                    case "ushort?":
                        return typeof(Nullable<ushort>);
                    case "sbyte?":
                        return typeof(Nullable<sbyte>);
                    case "byte?":
                        return typeof(Nullable<byte>);
                    case "long?":
                        return typeof(Nullable<long>);
                    case "ulong?":
                        return typeof(Nullable<ulong>);
                    case "bool?":
                        return typeof(Nullable<bool>);
                    case "char?":
                        return typeof(Nullable<char>);
                    case "double?":
                        return typeof(Nullable<double>);
                    case "decimal?":
                        return typeof(Nullable<decimal>);
                    case "float?":
                        return typeof(Nullable<float>);
                    case "DateTime?":
                        return typeof(Nullable<DateTime>);
                }
            }

            // note this won't totally work becuase the type name is actually the parsed type.FullName which may not match the
            // user provided name (if generic for example)
            if (DataCaches.TypesByName.TryGetValue(typeName, out retValue))
                return retValue;

            if (typeName.StartsWith("Nullable<") || typeName.StartsWith("System.Nullable<"))
            {
                // This takes the text between the first '<' and '>'. For example, "Nullable<int>"
                // gives "int". A nested generic argument would be cut at the first '>'.
                Type valType = FindTypeByFullName(typeName.Split(new string[] { "<", ">" }, StringSplitOptions.RemoveEmptyEntries)[1]);
                if ( valType == null )
                {
                    DoTypeDiagnostics(typeName);
                    return null;
                }
                Type nType = typeof(Nullable<>).MakeGenericType(valType);
                DataCaches.TypesByName[typeName] = nType;
                return nType;
            }
            else if (typeName.EndsWith("?"))
            {
                // Every '?' is removed, not just the trailing one. For example, "int?" gives
                // "int".
                Type otherType = FindTypeByFullName(typeName.Replace("?", ""));
                if (otherType == null )
                {
                    DoTypeDiagnostics(typeName);
                    return null;
                }
                Type nullableType = typeof(Nullable<>).MakeGenericType(otherType);
                DataCaches.TypesByName[typeName] = nullableType;
                return nullableType;
            }

            TypeName parsedTypeName = null;
            try
            {
                parsedTypeName = TypeName.Parse(typeName);
            }
            catch (Exception e)
            {
                Console.Out.Write(e.ToString());
            }

            string newName;
            // A rename replaces the whole name, assembly part included, with the stored new name.
            if (parsedTypeName != null && DataCaches.RenamedTypes.TryGetValue(parsedTypeName.FullNameWithoutAssembly, out newName))
                typeName = newName;

            // Names without a backtick are resolved as non-generic types. Generic names need a
            // parsed TypeName to be split into definition and arguments.
            if (!typeName.Contains('`'))
            {
                Type nonGenericType = FindNonGenericTypeByFullName(typeName);
                if (nonGenericType == null)
                {
                    DoTypeDiagnostics(typeName);

                    // check unloaded types
                    if (DataCaches.UnloadedAssemblies != null && DataCaches.UnloadedAssemblies.Length > 0)
                    {
                        // Newest unloaded assemblies are searched first, as a last resort before
                        // Type.GetType.
                        foreach (Assembly ass in DataCaches.UnloadedAssemblies.ToArray().Reverse())
                        {
                            nonGenericType = ass.GetType(typeName);
                            if (nonGenericType != null)
                            {
                                log.Error("Found type '" + typeName + "' in unloaded assembly.  Using it.... but need to figure out why.");
                                DataCaches.TypesByName[typeName] = nonGenericType;
                                break;
                            }
                        }
                    }

                    // check type by name
                    if( nonGenericType == null)
                    {
                        // This is case-insensitive and uses Type.GetType's own resolution, which
                        // can find types missing from the filtered assembly list.
                        nonGenericType = Type.GetType(typeName, throwOnError: false, ignoreCase: true);
                        if (nonGenericType != null)
                        {
                            DataCaches.TypesByName[typeName] = nonGenericType;
                            log.Error("Found type '" + typeName + "' but not in assembly list and not in unloaded assemblies.  Using it.... but need to figure out why.");
                        }
                    }

                }
                return nonGenericType;
            }
            else
            {
                if (parsedTypeName != null && parsedTypeName.IsGeneric)
                {
                    // For example, "List`1[[X, A]]" resolves "List`1" here, and each argument is
                    // then resolved recursively.
                    Type genericType = FindNonGenericTypeByFullName(parsedTypeName.GenericTypeFullName);
                    if ( genericType == null )
                    {
                        DoTypeDiagnostics(typeName);
                        return null;
                    }
                    new Log("Utilities").Debug("finding generic arguments for generic type definition '" + genericType.FullName + "'");
                    List<Type> genericTypes = new List<Type>();
                    foreach (TypeName arg in parsedTypeName.GenericArguments)
                    {
                        Type argumentType = FindTypeByFullName(arg.FullName);
                        if (argumentType == null)
                        {
                            new Log("Utilities").Warn("cannot find generic argument type '" + arg.FullName + "'");
                            DoTypeDiagnostics(typeName);
                            return null;
                        }
                        genericTypes.Add(argumentType);
                    }

                    // If any argument violates a generic constraint, MakeGenericType throws
                    // ArgumentException; that is not caught here.
                    retValue = genericType.MakeGenericType(genericTypes.ToArray());
                    DataCaches.TypesByName[typeName] = retValue;
                    return retValue;
                }
                return null;
            }
        }

        /// <summary>
        /// This only logs why a name failed to resolve. Any exception is swallowed so diagnostics
        /// cannot change the lookup result.
        /// </summary>
        private static void DoTypeDiagnostics(string typeName)
        {
            try
            {
                if (_currentGeneratedAssembly == null)
                {
                    log.Error($"Could not find type {typeName} - no current assembly");
                }
                foreach (Assembly ass in AppDomain.CurrentDomain.GetAssemblies())
                {
                    Type tempType = ass.GetType(typeName);
                    if (tempType != null)
                    {

                        if (ReferencesUnloadedAssembly(tempType))
                            log.Error($"Could not find type {typeName} - found in an assembly that is not loaded");
                        else if ( tempType.IsGenericType )
                            log.Error($"Could not find type {typeName} - it is generic");
                        else
                            log.Error($"Could not find type {typeName} - found in an assembly that is not in current assembly list = {ass.FullName}");
                    }
                }
            }
            catch (Exception) { }
        }

        private static Type FindNonGenericTypeByFullName(string typeName)
        {
            if (typeName == null)
                throw new ArgumentNullException("typeName");

            Type retValue = null;
            if (DataCaches.TypesByName.TryGetValue(typeName, out retValue))
                return retValue;

            Assembly[] assemblies = GetAssemblies();

            retValue = FindTypeByFullNameNonCached(typeName, assemblies);
            // For example, "Ns.T, Asm" is retried as "Ns.T", because Assembly.GetType expects a
            // name without an assembly qualifier.
            if (retValue == null && typeName.Contains(','))
                retValue = FindTypeByFullNameNonCached(typeName.Split(',')[0], assemblies);
            if (retValue == null)
                retValue = Type.GetType(typeName);
            // Null results are cached as well, so a miss is not searched again until caches are
            // cleared on the next assembly load.
            DataCaches.TypesByName[typeName] = retValue;
            return retValue;
        }

        public static object assemblyLockObject = new object();

        private static Type FindTypeByFullNameNonCached(string typeName, Assembly[] assemblies)
        {
            foreach (Assembly asm in assemblies)
            {
                if (LogConstants.SYSTEM.IsDebugEnabled)
                {
                    LogConstants.SYSTEM.Debug("Checking for type " + typeName + " in " + asm.FullName);
                }
                Type retValue = null;
                try
                {
                    retValue = asm.GetType(typeName);
                    // A match that references an unloaded assembly is skipped, so a later assembly
                    // holding the current copy can win.
                    if (retValue != null && ReferencesUnloadedAssembly(retValue) == false)
                        return retValue;
                }
                catch (Exception e)
                {
                    LogConstants.SYSTEM.Debug(e.ToString());
                }
            }

            return null;
        }

        public static string GetFullTypeName(Type t)
        {
            if (t.IsNullable())
            {
                // For example, int? becomes "System.Int32?". FindTypeByFullName accepts that
                // through its trailing-'?' branch.
                return Nullable.GetUnderlyingType(t) + "?";
            }
            else
                return t.FullName;
        }

        /// <summary>
        /// This object represents a type that may be generic and is very light weight.  We avoid
        /// calls to assembly.GetType as that is very heavy weight in .net.
        /// </summary>
        public class TypeName
        {
            /// <summary>
            /// Parsed results are cached per exact input string and are never evicted.
            /// </summary>
            private static SyncDictionary<string, TypeName> cache = new SyncDictionary<string, TypeName>();

            public string GenericTypeFullName { get; private set; }
            public string FullName { get; private set; }
            public string FullNameWithoutAssembly { get; private set; }
            public bool IsGeneric { get; private set; }
            public TypeName[] GenericArguments { get; private set; }
            public bool IsAssemblyQualified { get; private set; }

            private TypeName()
            {
            }

            public static TypeName Parse(string fullName)
            {
                TypeName retValue = null;
                if (cache.TryGetValue(fullName, out retValue))
                    return retValue;

                TypeName name = new TypeName();
                name.FullName = fullName;
                name.FullNameWithoutAssembly = name.FullName.Contains(",") ? name.FullName.Split(',')[0] : name.FullName;

                // System.Collections.Generic.List`1[TorveNor.Design.ProcessStudio.DecisionLink,TorveNor.Design.ProcessStudio]
                int gi = fullName.IndexOf("`");
                int ba = fullName.IndexOf("[");
                // This requires a backtick before the first '['. For example, "List`1[[A],[B]]"
                // gives a typeCount text of "1".
                if (gi != -1 && ba != -1 && ba - gi >= 1)
                {
                    // we are generic
                    string typeCount = fullName.Substring(gi + 1, ba - (gi + 1));

                    int tc;
                    if (int.TryParse(typeCount, out tc) == false)
                    {
                        log.Error(String.Format("TypeName (Generic) could not be parsed {0}", fullName));
                        throw new Exception("TypeName cannot be parsed because generic arguments could not be determined.");
                    }

                    // The last ']' is used, so nested brackets inside the arguments stay within
                    // typeArgs.
                    int ea = fullName.LastIndexOf("]");

                    string typeArgs = fullName.Substring(ba + 1, ea - (ba + 1));
                    // Arguments are split on "],[". That only separates top-level arguments when
                    // none of them is itself generic with several bracketed arguments.
                    string[] typeInfos = typeArgs.Split(new[] { "],[" }, StringSplitOptions.None);

                    // The argument count must match the arity. For example, "Dictionary`2[[A]]"
                    // throws.
                    if (typeInfos.Length != tc)
                        throw new Exception("Invalid generic type name '" + fullName + "'");

                    // Text after the last ']', such as ", mscorlib", marks the generic type itself
                    // as assembly-qualified.
                    name.IsAssemblyQualified = fullName.Substring(ea).Contains(",");
                    name.IsGeneric = true;
                    name.GenericTypeFullName = fullName.Substring(0, ba);
                    name.GenericArguments = new TypeName[tc];

                    for (int i = 0; i < typeInfos.Length; i++)
                    {
                        // Outer brackets are stripped. For example, "[Ns.X, Asm" becomes "Ns.X,
                        // Asm", which is parsed recursively.
                        string typeInfo = typeInfos[i].TrimStart('[').TrimEnd(']');
                        name.GenericArguments[i] = Parse(typeInfo);
                    }

                    cache[fullName] = name;
                    return name;
                }
                else
                {
                    name.IsGeneric = false;
                    name.GenericArguments = new TypeName[] { };
                    name.IsAssemblyQualified = fullName.Contains(",");

                    cache[fullName] = name;
                    return name;
                }
            }
        }

        [ExcludeFromCodeCoverage]
        static TypeUtilities()
        {
            // Every new assembly load clears the caches, so type lookups and searches rebuild
            // against the new assembly set.
            AppDomain.CurrentDomain.AssemblyLoad += CurrentDomain_AssemblyLoad;
        }

        private static void CurrentDomain_AssemblyLoad(object sender, AssemblyLoadEventArgs args)
        {
            DataUtilities.ClearCaches();
        }

        // error messages of types that could not be loaded, keyed by assembly
        internal static ConcurrentDictionary<string, string[]> loadErrors = new ConcurrentDictionary<string, string[]>();

        /// <summary>
        /// Short name of a type given by full name: the part after the last dot, without assembly
        /// and generic arguments.
        /// </summary>
        public static string GetTypeName(string typeFullName)
        {
            if (string.IsNullOrEmpty(typeFullName))
                return typeFullName;
            string name = TypeName.Parse(typeFullName).FullNameWithoutAssembly;
            int genericStart = name.IndexOf('[');
            if (genericStart > 0)
                name = name.Substring(0, genericStart);
            int lastDot = name.LastIndexOf('.');
            return lastDot >= 0 ? name.Substring(lastDot + 1) : name;
        }

        /// <summary>
        /// True when the object's type, or a base of it below object, declares its own ToString.
        /// </summary>
        public static bool ToStringIsOverwrittenForObject(object value)
        {
            if (value == null)
                return false;
            MethodInfo toString = value.GetType().GetMethod("ToString", Type.EmptyTypes);
            return toString != null && toString.DeclaringType != typeof(object);
        }

        /// <summary>
        /// The types the given type names in its KnownType attributes (of its inner type for arrays
        /// and nullables), including those handed out by a KnownType method.
        /// </summary>
        public static Type[] GetKnownTypes(Type type)
        {
            if (type == null)
                return new Type[0];
            Type innerType = type.GetInnerType();
            List<Type> knownTypes = new List<Type>();
            foreach (KnownTypeAttribute attribute in innerType.GetCustomAttributes(typeof(KnownTypeAttribute), true))
            {
                if (attribute.Type != null)
                {
                    knownTypes.Add(attribute.Type);
                }
                else if (!string.IsNullOrEmpty(attribute.MethodName))
                {
                    MethodInfo method = innerType.GetMethod(attribute.MethodName, BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic);
                    IEnumerable<Type> methodTypes = method == null ? null : method.Invoke(null, null) as IEnumerable<Type>;
                    if (methodTypes != null)
                        knownTypes.AddRange(methodTypes);
                }
            }
            return knownTypes.Distinct().ToArray();
        }

        /// <summary>
        /// The data types a method hands in and out: its parameter types and return type (inner
        /// types of arrays and nullables), without void, generic parameters and open generics.
        /// </summary>
        private static IEnumerable<Type> GetTypesForMethod(MethodInfo method)
        {
            foreach (Type type in method.GetParameters().Select(p => p.ParameterType.IsByRef ? p.ParameterType.GetElementType() : p.ParameterType).Concat(new[] { method.ReturnType }))
            {
                Type innerType = type.GetInnerType();
                if (innerType == typeof(void) || innerType.IsGenericParameter || innerType.ContainsGenericParameters || innerType.FullName == null)
                    continue;
                yield return innerType;
            }
        }

        /// <summary>
        /// The known types of an assembly: the data types used by the operations of the service
        /// contracts it hosts, with the known types those name.
        /// </summary>
        public static Type[] GetKnownTypesFromAssembly(Assembly assembly)
        {
            HashSet<Type> knownTypes = new HashSet<Type>();
            foreach (Type serviceType in ServiceTypeUtility.FindAllServiceTypes(assembly))
            {
                foreach (Type contract in ServiceTypeUtility.GetAllInterfaces(serviceType).Values)
                {
                    foreach (MethodInfo method in contract.GetMethods())
                    {
                        foreach (Type type in GetTypesForMethod(method))
                        {
                            if (knownTypes.Add(type))
                            {
                                foreach (Type knownType in GetKnownTypes(type))
                                    knownTypes.Add(knownType);
                            }
                        }
                    }
                }
            }
            return knownTypes.ToArray();
        }

        /// <summary>
        /// Registers the known types of the assembly as native types.
        /// </summary>
        public static void UpdateNativeTypesInAssembly(Assembly assembly)
        {
            foreach (Type type in GetKnownTypesFromAssembly(assembly))
            {
                try
                {
                    RegisterNativeType(type, false, false);
                }
                catch (Exception ex)
                {
                    log.Warn(ex, "could not register type {0}", type.FullName);
                }
            }
        }

        /// <summary>
        /// Registers the parameter and return types of a method as native types, so the data it
        /// uses can be picked in the designers.
        /// </summary>
        public static void RegisterTypesForMethod(MethodInfo method)
        {
            foreach (Type type in GetTypesForMethod(method))
            {
                RegisterNativeType(type, false, false);
            }
        }

        /// <summary>
        /// Registers a type as a native data type. Unless typeIsAlreadyRegistered, it is first made a
        /// known type of data pairs (which registers it again with typeIsAlreadyRegistered set). The
        /// NativeDataType row is stored when there is none yet, or always with forceSave.
        /// </summary>
        public static void RegisterNativeType(Type type, bool typeIsAlreadyRegistered = false, bool forceSave = false)
        {
            if (type == null || type == typeof(void) || type.IsGenericParameter || type.ContainsGenericParameters || type.FullName == null)
                return;
            if (!typeIsAlreadyRegistered)
            {
                TorveNor.ServiceLayer.Services.ContextData.DataPairKnownTypes.RegisterType(type);
            }
            StoreNativeType(type.Namespace, type.FullName.Substring(string.IsNullOrEmpty(type.Namespace) ? 0 : type.Namespace.Length + 1), type.FullName, forceSave);
        }

        /// <summary>
        /// Registers a type by full name, for a type that may not be loaded yet (for example one a
        /// code bucket is compiling). The row is stored when there is none yet, or always with forceSave.
        /// </summary>
        public static void RegisterNativeType(string typeFullName, bool forceSave)
        {
            if (string.IsNullOrEmpty(typeFullName))
                return;
            int lastDot = typeFullName.LastIndexOf('.');
            StoreNativeType(lastDot >= 0 ? typeFullName.Substring(0, lastDot) : null, typeFullName.Substring(lastDot + 1), typeFullName, forceSave);
        }

        private static void StoreNativeType(string typeNamespace, string typeName, string typeFullName, bool forceSave)
        {
            TorveNor.Design.DataStructure.NativeDataType nativeType = TorveNor.Data.ORMapper.EntityCache<TorveNor.Design.DataStructure.NativeDataType>.GetCache().GetById(typeFullName);
            if (nativeType != null && !forceSave)
                return;
            if (nativeType == null)
            {
                // The class generated for a data structure or value list is that type's own: it is
                // not registered again as a native type under the same name.
                if (TorveNor.Design.DataStructure.DataStructureService.GetDataStructureByName(typeFullName) != null)
                    return;
                nativeType = new TorveNor.Design.DataStructure.NativeDataType();
                nativeType.EntityFolderID = "DATA STRUCTURES FOLDER";
            }
            nativeType.DataTypeNameSpace = typeNamespace;
            nativeType.DataTypeName = typeName;
            nativeType.DataTypeFullName = typeFullName;
            log.Debug("registering native type '{0}'", typeFullName);
            new TorveNor.Data.ORMapper.ORM<TorveNor.Design.DataStructure.NativeDataType>().Store(nativeType);
        }

        /// <summary>
        /// Types of the loaded assemblies that earlier calls have not handed out yet; the first
        /// call hands out the types of every loaded assembly.
        /// </summary>
        public static Type[] GetNewTypes()
        {
            List<Type> newTypes = new List<Type>();
            lock (assembliesWithTypesHandedOut)
            {
                foreach (Assembly ass in GetAssemblies())
                {
                    if (assembliesWithTypesHandedOut.Add(ass))
                        newTypes.AddRange(GetAllTypes(ass, false));
                }
            }
            return newTypes.ToArray();
        }

        private static HashSet<Assembly> assembliesWithTypesHandedOut = new HashSet<Assembly>();

        /// <summary>
        /// Marks an assembly as unloaded: its types are no longer found by name, and the assembly
        /// list is built anew.
        /// </summary>
        public static void UnLoadAssembly(Assembly assembly)
        {
            if (assembly == null || DataCaches.UnloadedAssemblies.Contains(assembly))
                return;
            DataCaches.UnloadedAssemblies = DataCaches.UnloadedAssemblies.Concat(new[] { assembly }).ToArray();
            DataCaches.UnloadedAssemblyCount++;
            DataCaches.AssemblyCount = -1;
            DataUtilities.ClearCaches();
        }

        private static Assembly _currentGeneratedAssembly;

        /// <summary>
        /// The assembly of the code buckets compiled last; code-bucket assemblies other than this one
        /// count as unloaded.
        /// </summary>
        public static Assembly CurrentGeneratedAssembly
        {
            get { return _currentGeneratedAssembly; }
            set { _currentGeneratedAssembly = value; }
        }
    }
}
