/*
 * Generates client-side TypeScript declarations from .NET types by reflection, collecting one
 * module text per namespace. GenerateTypeInformation writes an enum or an interface for one type
 * and queues every non-primitive type it refers to in missingTypes. KeepGeneratingTheMissingTypes
 * then drains that queue repeatedly until no new references appear. Static lists record what has
 * already been emitted, so each type is written at most once. The name helpers build the
 * client-side names and namespaces used in both the declarations and the references between them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text;
using TorveNor.Utilities;

namespace TorveNor.ServiceLayer
{
    public static class OptionsGeneratorHelpers
    {
        /// <summary>
        /// Only public instance properties declared on the type itself are read. Inherited
        /// properties reach the client through the "extends" clause instead.
        /// </summary>
        private static BindingFlags flags = BindingFlags.DeclaredOnly | BindingFlags.Public | BindingFlags.Instance;

        /// <summary>
        /// Namespace-qualified names of types already emitted; this class only ever adds to it.
        /// </summary>
        private static List<string> generatedTypes = new List<string>();
        /// <summary>
        /// Full names of referenced types still waiting to be generated; filled by
        /// CheckAndAddTypeInMissingList and drained by KeepGeneratingTheMissingTypes.
        /// </summary>
        private static List<string> missingTypes = new List<string>();

        /// <summary>
        /// Drains the queue in rounds. Each round works on a copy and clears the shared list,
        /// because generating a type adds its own references back into missingTypes. The recursion
        /// ends once a round adds nothing. Already generated types are re-queued but then return
        /// early without queuing anything, so the queue empties.
        /// </summary>
        internal static void KeepGeneratingTheMissingTypes()
        {
            if (missingTypes.Count == 0)
                return;
            List<string> localMissingTypes = new List<string>(missingTypes);
            missingTypes.Clear();
            foreach (string type in localMissingTypes)
            {
                // Names that no longer resolve to a type give null and are skipped. Queued types
                // are written without the "Options" suffix.
                GenerateTypeInformation(TypeUtilities.FindTypeByFullName(type, throwExceptionOnNullTypeName: false), null, appendOption: false);
            }
            // Drops any entry of the batch just processed that came back during the round, so it
            // is not retried.
            missingTypes = missingTypes.Except(localMissingTypes).ToList();
            KeepGeneratingTheMissingTypes();
        }

        /// <summary>
        /// Appends one TypeScript declaration for the type to the builder of its namespace, or of
        /// namespacestring if one is given. With appendOption the declared name gets the suffix
        /// "Options".
        /// </summary>
        internal static void GenerateTypeInformation(Type type, string namespacestring = null, bool appendOption = true)
        {
            if (type == null)
                return;
            // Framework types are never emitted, whatever the letter case of "System".
            if (!String.IsNullOrEmpty(type.Namespace) && type.Namespace.StartsWith("System", StringComparison.OrdinalIgnoreCase))
                return;

            // This check also records the type as generated, so it must come before anything is
            // written.
            if (IsTypeInformationGenerated(type))
                return;

            StringBuilder currentString = GetStringBuilder(namespacestring ?? type.Namespace);
            string typeName = GetTypeName(type);
            if (type.IsEnum)
            {
                // Enums become "export enum" entries with numeric values. For example, members Low
                // = 1 and High = 4 produce " Low = 1, High = 4" between the braces.
                // Convert.ToInt64 handles any underlying integer type.
                currentString.Append("export enum " + typeName + (appendOption ? "Options" : string.Empty));
                currentString.AppendLine("{");
                bool isFirst = true;
                foreach (string enumValue in System.Enum.GetNames(type))
                {
                    currentString.Append(isFirst ? " " : ", ");
                    isFirst = false;
                    currentString.AppendFormat("{0} = {1}", enumValue, Convert.ToInt64(System.Enum.Parse(type, enumValue)));
                }
                currentString.AppendLine("}");
            }
            else
            {
                // Classes become interfaces, and only properties marked with ClientOptionAttribute
                // are listed.
                currentString.Append("export interface " + typeName + (appendOption ? "Options" : string.Empty));

                // An "extends" clause is written only for a base class outside the framework
                // namespaces; that base class is queued so its own interface gets generated too.
                if (type.BaseType != null && type.BaseType != typeof(object) && type.BaseType != typeof(System.Enum) && !type.BaseType.Namespace.StartsWith("System", StringComparison.OrdinalIgnoreCase))
                {
                    currentString.Append(" extends " + GetPropertyFullTypeName(type.BaseType));
                    CheckAndAddTypeInMissingList(type.BaseType);
                }

                currentString.AppendLine("{");
                var properties = type.GetProperties(flags);
                foreach (PropertyInfo pField in properties)
                {
                    // Properties without the client-option attribute are left out of the
                    // interface.
                    if (pField.GetCustomAttribute<Welnotec.Components.ClientOptionAttribute>() == null)
                        continue;

                    MethodInfo info = pField.GetGetMethod(false);
                    MethodInfo baseMethod = info?.GetBaseDefinition();

                    // An overriding getter whose base definition already carries the attribute is
                    // skipped, because the inherited interface already declares that member.
                    // DefaultValue is the one name that is always written again.
                    if (baseMethod != info && pField.Name != "DefaultValue" && baseMethod.GetCustomAttribute<Welnotec.Components.ClientOptionAttribute>() != null)
                        continue;

                    Type propType = pField.PropertyType;
                    // Nullable<X> is declared as X; every member is optional ("?:") in any case.
                    if (propType.IsGenericType && propType.GetGenericTypeDefinition() == typeof(Nullable<>))
                        propType = Nullable.GetUnderlyingType(propType);
                    // Types found in the known-types table map to their fixed TypeScript name. Any
                    // other type is referenced by its client-side full name and queued for
                    // generation.
                    if (GenerateJavaScriptProxiesService.knownTSTypes.ContainsKey(propType))
                    {
                        currentString.AppendLine(String.Format("{0}?:{1};", GetPropertyName(pField), GenerateJavaScriptProxiesService.knownTSTypes[propType]));
                    }
                    else
                    {
                        CheckAndAddTypeInMissingList(propType);
                        currentString.AppendLine(String.Format("{0}?:{1};", GetPropertyName(pField), GetPropertyFullTypeName(propType)));
                    }
                    CheckAndAddTypeInMissingList(pField.PropertyType);
                }
                currentString.AppendLine("}");
            }
            // The two blank lines separate this declaration from the next one in the same builder.
            currentString.AppendLine("");
            currentString.AppendLine("");
        }

        /// <summary>
        /// Tests the key namespace + "." + type name, with or without "Options", and on a miss
        /// records the plain key. For that reason a type answers false only on its first check.
        /// </summary>
        internal static bool IsTypeInformationGenerated(Type type)
        {
            string pair = type.Namespace + "." + GetTypeName(type);

            if (generatedTypes.Contains(pair))
                return true;

            if (generatedTypes.Contains(pair + "Options"))
                return true;

            generatedTypes.Add(pair);
            return false;
        }

        /// <summary>
        /// When some types fail to load, this returns the ones that did load and drops the null
        /// entries, instead of throwing.
        /// </summary>
        public static IEnumerable<Type> GetLoadableTypes(this Assembly assembly)
        {
            try
            {
                return assembly.GetTypes();
            }
            catch (ReflectionTypeLoadException e)
            {
                return e.Types.Where(t => t != null);
            }
        }

        /// <summary>
        /// One builder per server namespace, shared by every type generated into that namespace.
        /// </summary>
        internal static Dictionary<string, StringBuilder> stringbuilderlist = new Dictionary<string, StringBuilder>();

        /// <summary>
        /// Creates the builder on first use and writes the module header with the client-side
        /// namespace; later calls return the same builder, so declarations build up in call order.
        /// </summary>
        public static StringBuilder GetStringBuilder(String nameSpace)
        {
            if (stringbuilderlist.ContainsKey(nameSpace))
                return stringbuilderlist[nameSpace];
            StringBuilder newBuilder = new StringBuilder();
            stringbuilderlist.Add(nameSpace, newBuilder);
            newBuilder.AppendLine("module " + GetNameSpace(nameSpace) + " {");
            newBuilder.AppendLine();
            return newBuilder;
        }

        /// <summary>
        /// Arrays give their element type's name, and generic names lose the arity suffix. For
        /// example, List`1 becomes "List".
        /// </summary>
        public static string GetTypeName(Type t)
        {
            if (t.IsArray)
            {
                t = t.GetElementType();
            }

            if (!t.IsGenericType)
                return t.Name;
            if (t.IsGenericType)
            {
                return t.Name.Split('`')[0];
            }
            
            return String.Empty;
        }

        /// <summary>
        /// Builds the reference written after a property's colon. Any List&lt;&gt; becomes "any".
        /// Other types become the client namespace, a dot and the name; an array keeps "[]" from
        /// Type.Name, so Foo[] becomes "ns.Foo[]".
        /// </summary>
        public static string GetPropertyFullTypeName(Type t)
        {
            if (t.IsGenericType)
            {
                if (t.GetGenericTypeDefinition() == typeof(List<>))
                    return "any";
            }

            string typeName = t.Name;
            if (t.IsGenericType)
                typeName = t.Name.Split('`')[0];

            // Form-component types that are not arrays get "Options" appended, matching the name
            // used when their interface is generated with appendOption.
            if (typeof(NorbeTix.UI.Forms.IFormComponent).IsAssignableFrom(t) && !t.IsArray)
            {
                typeName = typeName + "Options";
            }

            return GetNameSpace(t.Namespace) + "." + typeName;
        }

        private static string GetNameSpace(string nameSpace)
        {
            // Shortens server namespaces to client prefixes, e.g. "TorveNor.A" becomes
            // "$D.Framework.A".
            return nameSpace.Replace("Decisions.", "$D.").Replace("TorveNor.", "$D.Framework.");
        }

        /// <summary>
        /// Member names are camel-cased unless the attribute sets FirstCharUpper. For example,
        /// "MaxLength" becomes "maxLength".
        /// </summary>
        internal static object GetPropertyName(PropertyInfo prop)
        {
            Welnotec.Components.ClientOptionAttribute clientOption = prop.GetCustomAttribute(typeof(Welnotec.Components.ClientOptionAttribute)) as Welnotec.Components.ClientOptionAttribute;
            if (clientOption != null && clientOption.FirstCharUpper)
                return prop.Name;
            else
                return char.ToLowerInvariant(prop.Name[0]) + prop.Name.Substring(1);
        }

        /// <summary>
        /// Queues a type by its full name. Arrays are queued as their element type, and a name
        /// already present, with or without "Options", is not added twice.
        /// </summary>
        internal static void CheckAndAddTypeInMissingList(Type t)
        {
            Type checkType = t;
            if (t.IsArray)
            {
                checkType = t.GetElementType();
            }
            string checkTypeNameWithoutOptions = checkType.FullName;

            if (!missingTypes.Contains(checkTypeNameWithoutOptions) && !missingTypes.Contains(checkTypeNameWithoutOptions + "Options"))
            {
                missingTypes.Add(checkTypeNameWithoutOptions);
            }
        }

    }
}
