/*
 * Turns an OData service's metadata into a proxy assembly and then inspects that assembly by
 * reflection. SyncExternalODataReferenceAssemblies restores any missing assembly file from the
 * bytes stored on its reference, loads it, and caches it in ODataAssemblyCache by path.
 * FetchMetadata normalises a base URL to its $metadata endpoint and downloads the EDMX, which
 * GenerateCode turns into C# source. The remaining helpers work on a loaded assembly. They find
 * its single DataServiceContext subclass, that class's entity sets, singletons and functions, and
 * each entity type's keys and navigation properties. Steps such as UpdateODataEntityStep use them
 * to build queries and to match tracked entities.
 */
using TorveNor.Data.ORMapper;
using TorveNor.Design.Flow.Mapping;
using Microsoft.OData.Client;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using TorveNor.Utilities;
using Microsoft.OData.ConnectedService.Templates;

namespace TorveNor.ServiceLayer.Services.ExternalServiceReference
{
	/// <summary>
	/// Provides generic methods for compiling a C# proxy for an OData Service reference from its metadata URL
	/// </summary>
    public static class ODataUtility
    {
        /// <summary>
        /// Shared by every call; in this class it is used only to fetch the stored references
        /// during the sync.
        /// </summary>
        private static readonly ORM<ExternalODataServiceReference> orm = new ORM<ExternalODataServiceReference>();
        /// <summary>
        /// Entries are written through the indexer, so loading the same path again replaces the
        /// cached assembly instead of failing on a duplicate key.
        /// </summary>
        internal static ConcurrentDictionary<string, Assembly> ODataAssemblyCache = new(); // maps assemblyPath to assembly
        private static readonly Log log = new Log("Service Layer (OData)");

		/// <summary>
		/// Ensures the External OData Service References exist and are set up in the generated assembly cache
		/// </summary>
		public static void SyncExternalODataReferenceAssemblies()
        {
            // The root folder is created first so that the Temp cleanup and the restores below
            // have a parent directory to work in.
            if (!Directory.Exists(Settings.InstanceSettings.ExternalServicesReferences))
            {
                log.Debug("creating ExternalServicesReferences instance directory '{0}'", Settings.InstanceSettings.ExternalServicesReferences);
                Directory.CreateDirectory(Settings.InstanceSettings.ExternalServicesReferences);
            }

            // The Temp subfolder is deleted recursively on each sync, so nothing left there from
            // an earlier run survives.
            var unpackedFolder = Path.Combine(Settings.InstanceSettings.ExternalServicesReferences, @"Temp");
            if (Directory.Exists(unpackedFolder))
            {
                Directory.Delete(unpackedFolder, true);
            }

            // Load generated assemblies into memory
            orm.CheckType(typeof(ExternalODataServiceReference), true);
            // References with a null or empty GeneratedAssemblyPath are skipped entirely and never
            // reach the cache.
            foreach (var reference in orm.Fetch(false, false))
            {
                if (!string.IsNullOrEmpty(reference.GeneratedAssemblyPath))
                {
                    var assemblyPath = reference.GeneratedAssemblyPath;
                    // A missing file is rewritten from the stored bytes. If there are no bytes,
                    // only a warning is logged and loading is still attempted below, where the
                    // failure is caught and logged.
                    if (!File.Exists(assemblyPath))
                    {
                        log.Debug($"OData assembly '{assemblyPath}' was not found. Trying to restore...");
                        if (reference.GeneratedAssemblyData == null)
                        {
                            var assemblyFile = Path.GetFileName(assemblyPath);
                            log.Warn($"Cannot restore OData assembly '{assemblyFile}' ExternalODataServiceReference has no assembly data. Regeneration is needed.");
                        }
                        else
                        {
                            log.Debug($"restoring generated OData assembly '{assemblyPath}'");
                            File.WriteAllBytes(assemblyPath, reference.GeneratedAssemblyData);
                        }
                    }
                    log.Debug($"loading OData assembly '{assemblyPath}'");
                    // Each load failure is caught per reference, so one bad dll does not stop the
                    // remaining references from loading.
                    try
                    {
                        var generatedAssembly = Assembly.LoadFile(assemblyPath);
                        ODataAssemblyCache[assemblyPath] = generatedAssembly;
                    }
                    catch (Exception ex)
                    {
                        log.Error(ex, $"couldn't load External OData Service Reference dll '{assemblyPath}'");
                    }
                }
            }
        }

		/// <summary>
		/// Fetches the $metadata path from the OData endpoint.
		/// </summary>
		/// <param name="url">The initial path given for the OData endpoint.</param>
		/// <returns>The url of the metadata content for the OData service.</returns>
		private static string GetMetadataUrlFromBaseUrl(string url)
        {
            // Unescaping first means percent-encoded input is parsed and rebuilt from its decoded
            // text.
            url = Uri.UnescapeDataString(url);

            Uri serviceUri;
            // Relative or malformed input ends here with an ArgumentException and no request is
            // made.
            if (!Uri.TryCreate(url, UriKind.Absolute, out serviceUri))
            {
                throw new ArgumentException(string.Format(System.Globalization.CultureInfo.InvariantCulture, "The value \"{0}\" is not a valid MetadataDocumentUri because is it not a valid absolute Uri. The MetadataDocumentUri must be set to an absolute Uri referencing the $metadata endpoint of an OData service.", url));
            };

            // Handle suffix
            if (serviceUri.Scheme == Uri.UriSchemeHttps || serviceUri.Scheme == Uri.UriSchemeHttp)
            {
                url = serviceUri.Scheme + "://" + serviceUri.Authority + serviceUri.AbsolutePath;
                url = url.TrimEnd('/');
                if (!url.EndsWith("$metadata", StringComparison.CurrentCulture))
                {
                    url += "/$metadata";
                }
            }
            return url;
        }

		/// <summary>
		/// Fetches the edmx XML from the given URL. Should have been passed through GetMetadataUrlFromBaseUrl first.
		/// </summary>
		/// <param name="url">The url to fetch the content from.</param>
		public static string FetchMetadata(string url)
        {
            // Normalises the URL before the generator's context downloads the EDMX, so callers may
            // pass either the service root or the $metadata URL.
            return ODataT4CodeGenerator.CodeGenerationContext.GetEdmxStringFromMetadataPath(new Uri(GetMetadataUrlFromBaseUrl(url)));
        }

		/// <summary>
		/// Compiles the given OData Edmx (in string format) into generated C# code in string format
		/// </summary>
		/// <param name="metadata">The OData metadata string in EDMX format</param>
		/// <param name="name">The name for the new namespace/reference</param>
		/// <returns>The code as a string.</returns>
		public static string GenerateCode(string metadata, string name)
        {
            ODataT4CodeGenerator generator = new ODataT4CodeGenerator();
            generator.TargetLanguage = ODataT4CodeGenerator.LanguageOption.CSharp;
            generator.Edmx = metadata;

            // The reference name is appended to a fixed prefix, so name "Sales" gives namespace
            // "Decisions.ExternalODataServicesReferences.Sales". Distinct names keep the generated
            // types from clashing between references.
            generator.NamespacePrefix = "Decisions.ExternalODataServicesReferences." + name;
            generator.ExcludeEdmxFromGeneratedCode = true;

            generator.RepairNameConflicts = true;

            generator.RepairNullableKeys = true;

            // Returns the generated source text only; compiling it and storing the assembly path
            // happen elsewhere.
            return generator.TransformText();
        }

		/// <summary>
		/// Entity classes are recognised only by deriving from BaseEntityType, whatever their
		/// names.
		/// </summary>
		internal static Type[] FindEntityTypesInAssembly(Assembly assembly)
        {
            return assembly.GetTypes().Where(t => t.IsClass && typeof(BaseEntityType).IsAssignableFrom(t)).ToArray();
        }

        /// <summary>
        /// Entity sets are listed before singletons; the boolean passed to ODataEntitySetInfo marks
        /// which is which.
        /// </summary>
        internal static ODataEntitySetInfo[] GetEntitySetInfo(Assembly assembly)
        {
            var container = FindContainerType(assembly);
            var setInfos = new List<ODataEntitySetInfo>();
            foreach (var prop in FindEntitySets(container))
            {
                setInfos.Add(new ODataEntitySetInfo(prop, false));
            }
            foreach (var prop in FindSingletons(container))
            {
                setInfos.Add(new ODataEntitySetInfo(prop, true));
            }
            return setInfos.ToArray();
        }

        internal static Type FindContainerType(Assembly assembly, bool throwIfMissing = true)
        {
            // SingleOrDefault throws InvalidOperationException if the assembly holds more than one
            // context class. When there are none, the result is null, which throws here unless
            // throwIfMissing is false.
            var container = assembly.GetTypes().SingleOrDefault(t => t.IsClass && typeof(DataServiceContext).IsAssignableFrom(t));
            if (container == null && throwIfMissing)
            {
                throw new LoggedException("No container type found in assembly");
            }
            return container;
        }

        internal static PropertyInfo[] FindEntitySets(Type containerType)
        {
            // An entity set is any public instance property whose type is a constructed generic
            // DataServiceQuery, that is DataServiceQuery<T>.
            return containerType.GetProperties(BindingFlags.Public | BindingFlags.Instance)
                .Where(p => p.PropertyType.IsConstructedGenericType && typeof(DataServiceQuery).IsAssignableFrom(p.PropertyType))
                .ToArray();
        }

        internal static PropertyInfo[] FindSingletons(Type containerType)
        {
            var singletons = new List<PropertyInfo>();
            foreach (var prop in containerType.GetProperties(BindingFlags.Public | BindingFlags.Instance))
            {
                // Singleton properties are detected by their type's base class being
                // DataServiceQuerySingle<T>, so a property typed as DataServiceQuerySingle<T>
                // itself is not counted. Types without a base class, such as interfaces, are
                // skipped.
                var baseType = prop.PropertyType.BaseType;
                if (baseType == null)
                {
                    continue;
                }
                if (baseType.IsGenericType && baseType.GetGenericTypeDefinition() == typeof(DataServiceQuerySingle<>))
                {
                    singletons.Add(prop);
                }
            }
            return singletons.ToArray();
        }

        internal static ODataEntitySetInfo FindEntitySetInAssembly(Assembly assembly, string entitySetName)
        {
			// Rebuilds the full list on each call and compares names exactly, case-sensitively; an
			// unknown name gives null.
			return ODataUtility.GetEntitySetInfo(assembly).FirstOrDefault(x => x.Property.Name == entitySetName);
        }

        internal static ODataPropertyInfo[] FindNavPropertiesOnType(Type type)
        {
            var navigationProperties = new List<ODataPropertyInfo>();
            foreach (var prop in type.GetProperties(BindingFlags.Public | BindingFlags.Instance))
            {
                // A constructed generic property type is unwrapped to its first type argument, so
                // a collection of Order is treated as Order. Any non-generic type is taken as is.
                var foundType = prop.PropertyType.IsConstructedGenericType ? prop.PropertyType.GenericTypeArguments[0] : prop.PropertyType;
                if (foundType.IsClass && typeof(BaseEntityType).IsAssignableFrom(foundType))
                {
                    // Each match is flagged as a navigation property and nullable, and as a
                    // collection whenever the declared type was generic.
                    navigationProperties.Add(new ODataPropertyInfo(prop, true, true, prop.PropertyType.IsConstructedGenericType, foundType));
                }
            }
            return navigationProperties.ToArray();
        }

        internal static ODataPropertyInfo[] FindEntityPropertiesOnType(Type type)
        {
            var properties = new List<ODataPropertyInfo>();
            foreach (var prop in type.GetProperties(BindingFlags.Public | BindingFlags.Instance))
            {
                var foundType = prop.PropertyType.IsConstructedGenericType ? prop.PropertyType.GenericTypeArguments[0] : prop.PropertyType;
                var isNullable = prop.PropertyType.IsNullable();
                // For int?, the declared type differs from the unwrapped int but is nullable, so
                // it is not a container. For a generic collection of string, it is not nullable
                // and differs, so it is a container.
                var isPrimitiveContainer = !isNullable && prop.PropertyType != foundType; // Nullable<T> is a struct
                // Anything whose unwrapped type is an entity type is left to
                // FindNavPropertiesOnType; all other public properties are returned here.
                var isNavigation = typeof(BaseEntityType).IsAssignableFrom(foundType);
                if (!isNavigation)
                {
                    properties.Add(new ODataPropertyInfo(prop, false, isNullable, isPrimitiveContainer, foundType));
                }
            }
            return properties.ToArray();
        }

        internal static MethodInfo[] FindUnboundFunctions(Assembly assembly)
        {
            var container = FindContainerType(assembly);
            var declaredMethods = container.GetMethods(BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public);
            // DeclaredOnly drops the members inherited from DataServiceContext, IsSpecialName
            // drops property accessors, and any method marked GeneratedCode is excluded. What
            // remains is treated as unbound functions.
            return declaredMethods.Where(x => !x.IsSpecialName &&
                x.GetCustomAttribute<System.CodeDom.Compiler.GeneratedCodeAttribute>() == null).ToArray();
        }

        internal static MethodInfo FindUnboundFunction(Assembly assembly, string functionName, bool throwIfMissing = true)
        {
            // With throwIfMissing false, a missing container or method yields null instead of an
            // exception. GetMethod by name throws AmbiguousMatchException if the name is
            // overloaded.
            var container = FindContainerType(assembly, throwIfMissing);
            if (container == null)
            {
                return null;
            }
            var method = container.GetMethod(functionName, BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public);
            if (method == null && throwIfMissing)
            {
                throw new LoggedException("Unbound function not found in container");
            }
            return method;
        }

        internal static MethodInfo FindBoundFunction(Type entityType, string functionName)
        {
            // Unlike FindUnboundFunction, this also finds inherited public methods and returns
            // null rather than throwing when nothing matches.
            return entityType.GetMethod(functionName, BindingFlags.Instance | BindingFlags.Public);
        }

        internal static DataDescription GetOutputDataDescriptionTypeFromFunction(MethodInfo mi)
        {
            var type = mi.ReturnType;
            // An action query that returns no value has no output, so null means the step gets no
            // result data.
            if (type == typeof(DataServiceActionQuery))
            {
                return null;
            }

            // The checks run from most to least specific. A DataServiceQuerySingle<T>, or a
            // subclass of it, gives one "Result" of T. A DataServiceQuery<T> gives a list named
            // "Results". Any other type is logged and gives no output.
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(DataServiceQuerySingle<>))
            {
                return new DataDescription(type.GenericTypeArguments[0], "Result", false);
            }
            if (type.BaseType != null && type.BaseType.IsGenericType && type.BaseType.GetGenericTypeDefinition() == typeof(DataServiceQuerySingle<>))
            {
                return new DataDescription(type.BaseType.GenericTypeArguments[0], "Result", false);
            }
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(DataServiceQuery<>))
            {
                return new DataDescription(type.GenericTypeArguments[0], "Results", true);
            }
            
            log.Debug($"Unknown return type for method {mi.Name}");
            return null;
        }

        internal static DataDescription[] GetInputDataDescriptionsFromFunction(MethodInfo mi)
        {
            var parameters = mi.GetParameters();
            // Every parameter becomes one non-list input named after the parameter, in declaration
            // order.
            return parameters.Select(p => new DataDescription(p.ParameterType, p.Name, false)).ToArray();
        }

        internal static PropertyInfo[] FindKeysOfEntityType(Type entityType)
        {
            // Keys come only from the KeyAttribute on the type; a type without one gives null, not
            // an empty array.
            KeyAttribute keys = entityType.GetCustomAttribute<KeyAttribute>();
            if (keys == null)
            {
                return null;
            }
            var props = new List<PropertyInfo>();
            foreach (var key in keys.KeyNames)
            {
                var prop = entityType.GetProperty(key, BindingFlags.Public | BindingFlags.Instance);
                if (prop == null)
                {
                    // A C# member cannot share its enclosing type's name, so a key named like its
                    // type is looked up with a "1" suffix. For example, key "Code" on type Code is
                    // found as property Code1. Any key still not found throws.
                    if (key == entityType.Name)
                    {
                        prop = entityType.GetProperty(key + "1", BindingFlags.Public | BindingFlags.Instance);
                    }
                    if (prop == null)
                    {
                        throw new LoggedException($"Could not find key property '{key}' on {entityType.FullName}");
                    }
                }
                props.Add(prop);
            }
            return props.ToArray();
        }

        internal static object ExpandNavigationPropertiesOnQuery(
            object query,
            string entitySetName,
            Type entityType,
            string[] onlyTheseProperties = null
        )
        {
            // Expand(string) is found on the runtime query type. Each call returns a new query,
            // which is reassigned so the expansions accumulate. Passing null for
            // onlyTheseProperties expands every navigation property.
            var queryExpand = query.GetType().GetMethod("Expand", new[] { typeof(string) });
            if (queryExpand == null)
            {
                throw new LoggedException("Couldn't include navigation properties in query for " + entitySetName);
            }
            foreach (var prop in FindNavPropertiesOnType(entityType))
            {
				if (onlyTheseProperties != null && !onlyTheseProperties.Contains(prop.Property.Name))
				{
                    continue;
				}
                query = queryExpand.Invoke(query, new object[] { prop.Property.Name });
                if (query == null)
                {
                    throw new LoggedException("Unexpected error while including navigation properties in query for " + entitySetName);
                }
            }
            return query;
        }

        /// <summary>
        /// Returns true only if every key property is equal. With ignoreCaseForStrings, string keys
        /// "abc" and "ABC" match; all other key types use object.Equals, so two null values count
        /// as equal.
        /// </summary>
        internal static bool KeysMatch(Type entityType, object one, object two, bool ignoreCaseForStrings)
        {
            foreach (var prop in FindKeysOfEntityType(entityType))
            {
                if (ignoreCaseForStrings && prop.PropertyType == typeof(string))
                {
                    if (!string.Equals((string)prop.GetValue(one), (string)prop.GetValue(two), StringComparison.OrdinalIgnoreCase))
                    {
                        return false;
                    }
                }
                else if (!Equals(prop.GetValue(one), prop.GetValue(two)))
                {
                    return false;
                }
            }
            return true;
        }

        internal static void AttachIfNotTracked(DataServiceContext container, string entitySetName, object entity)
        {
            // The entity is attached only when the context is not already tracking it, which
            // avoids calling AttachTo twice for one object.
            if (container.GetEntityDescriptor(entity) == null)
            {
                container.AttachTo(entitySetName, entity);
            }
        }

		/// <summary>
		/// Clears the OData client's type caches through reflection, in the manner of
		/// Microsoft.OData.Client.TypeExtensions.ClearTypeCache.
		/// </summary>
		internal static void ClearTypeCacheInLib()
        {
            // Each reflection step returns silently if the OData client lacks the internal type,
            // field or value it looks for, so the method then does nothing.
            var typeType = Type.GetType("Microsoft.OData.Client.DataServiceContext+ClientEdmModelCache, Microsoft.OData.Client");
            if (typeType == null)
            {
                return;
            }
            var modelCacheField = typeType.GetField("modelCache", BindingFlags.Static | BindingFlags.NonPublic);
            if (modelCacheField == null)
            {
                return;
            }
            var modelCacheValue = modelCacheField.GetValue(null);
            if (modelCacheValue == null)
            {
                return;
            }
            var indexerProperty = modelCacheValue.GetType().GetProperty("Item");
            if (indexerProperty == null)
            {
                return;
            }
            // Only the cached model for protocol version V4 is looked up and cleared.
            var item = indexerProperty.GetValue(modelCacheValue, new object[] { ODataProtocolVersion.V4 });
            if (item == null)
            {
                return;
            }

            var typeTypeCacheField = item.GetType().GetField("typeNameToClientTypeAnnotationCache", BindingFlags.NonPublic | BindingFlags.Instance);
            var clrToEdmTypeCacheField = item.GetType().GetField("clrToEdmTypeCache", BindingFlags.NonPublic | BindingFlags.Instance);
            if (typeTypeCacheField == null || clrToEdmTypeCacheField == null)
            {
                return;
            }
            var typeNameCacheValue = typeTypeCacheField.GetValue(item);
            var clrToEdmCacheValue = clrToEdmTypeCacheField.GetValue(item);
            if (typeNameCacheValue == null || clrToEdmCacheValue == null)
            {
                return;
            }

            // Both the type-name cache and the CLR-to-EDM cache of that model are emptied, so
            // later lookups must resolve the types again.
            typeNameCacheValue.GetType().GetMethod("Clear").Invoke(typeNameCacheValue, null);
            clrToEdmCacheValue.GetType().GetMethod("Clear").Invoke(clrToEdmCacheValue, null);
        }
    }
}
