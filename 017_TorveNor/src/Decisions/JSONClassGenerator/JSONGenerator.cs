using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Decisions.JSONClassGenerator
{
    /// <summary>
    /// Writes the C# classes for a JSON sample: a class per JSON object, named after the member
    /// that holds it in the singular (the root one after the main class name), with a property per member whose
    /// type is inferred from every value the sample holds for that member.
    /// </summary>
    public static class JSONGenerator
    {
        private const int MAX_EXAMPLES = 5;

        /// <summary>
        /// The source of the classes, in the given namespace. A root array describes its elements,
        /// so the main class is then the class of the array's objects. With allowNullableValues a
        /// member that is null or missing in part of the sample gets a nullable type.
        /// </summary>
        public static string GenerateClasses(byte[] jsonData, string nameSpace, string mainClassName, bool allowNullableValues = true)
        {
            return WriteClasses(nameSpace, InferClasses(jsonData, mainClassName, allowNullableValues));
        }

        /// <summary>
        /// The classes of the sample, the main class first, each with its members in their order.
        /// </summary>
        public static List<KeyValuePair<string, List<JSONField>>> InferClasses(byte[] jsonData, string mainClassName, bool allowNullableValues = true)
        {
            if (jsonData == null || jsonData.Length == 0)
                throw new ArgumentException("No JSON data was given.", "jsonData");

            JToken root;
            using (JsonTextReader reader = new JsonTextReader(new StreamReader(new MemoryStream(jsonData), Encoding.UTF8)))
            {
                reader.DateParseHandling = DateParseHandling.DateTime;
                root = JToken.ReadFrom(reader);
            }

            List<KeyValuePair<string, List<JSONField>>> classes = new List<KeyValuePair<string, List<JSONField>>>();
            HashSet<string> usedNames = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
            InferType(new List<JToken> { root }, mainClassName, classes, usedNames, allowNullableValues, true);
            if (classes.Count == 0)
                throw new ArgumentException("The JSON data holds no object to generate a class for.", "jsonData");

            return classes;
        }

        private static JSONDataType InferType(List<JToken> values, string nameHint, List<KeyValuePair<string, List<JSONField>>> classes, HashSet<string> usedNames, bool allowNullableValues, bool isRoot = false)
        {
            List<JToken> present = values.Where(v => v != null && v.Type != JTokenType.Null && v.Type != JTokenType.Undefined).ToList();
            bool hasNull = present.Count < values.Count;

            if (present.Count == 0)
                return new JSONDataType(JSONDataTypeEnumeration.NullableSomething);

            if (present.All(v => v.Type == JTokenType.Object))
                return InferObjectType(present.Cast<JObject>().ToList(), nameHint, classes, usedNames, allowNullableValues, isRoot);

            if (present.All(v => v.Type == JTokenType.Array))
            {
                List<JToken> items = present.SelectMany(v => v.Children()).ToList();
                return new JSONDataType(JSONDataTypeEnumeration.Array, InferType(items, nameHint, classes, usedNames, allowNullableValues, isRoot));
            }

            if (present.Any(v => v.Type == JTokenType.Object || v.Type == JTokenType.Array))
                return new JSONDataType(JSONDataTypeEnumeration.Anything);

            JSONDataTypeEnumeration kind = present.Select(GetValueKind).Aggregate(CombineKinds);
            if (hasNull && allowNullableValues)
                kind = GetNullableKind(kind);
            return new JSONDataType(kind);
        }

        private static JSONDataType InferObjectType(List<JObject> objects, string nameHint, List<KeyValuePair<string, List<JSONField>>> classes, HashSet<string> usedNames, bool allowNullableValues, bool isRoot)
        {
            // The class of a member's objects is named after the member in the singular, never as
            // the member itself: "Products" gives "Product", "Agent" gives "Agent2".
            string className = isRoot
                ? GetUniqueName(MakeIdentifier(nameHint, true), usedNames, null)
                : GetUniqueName(GetSingularName(MakeIdentifier(nameHint, true)), usedNames, MakeIdentifier(nameHint, false));
            List<JSONField> fields = new List<JSONField>();
            // The class is listed before its members' classes, so the main class comes first.
            classes.Add(new KeyValuePair<string, List<JSONField>>(className, fields));

            List<string> memberNames = new List<string>();
            foreach (JObject obj in objects)
                foreach (JProperty property in obj.Properties())
                    if (!memberNames.Contains(property.Name))
                        memberNames.Add(property.Name);

            foreach (string memberName in memberNames)
            {
                // A member missing from some of the objects counts as null there.
                List<JToken> memberValues = objects.Select(o => o[memberName]).ToList();
                JSONDataType memberType = InferType(memberValues, memberName, classes, usedNames, allowNullableValues);
                IList<object> examples = memberValues
                    .OfType<JValue>()
                    .Where(v => v.Value != null)
                    .Select(v => v.Value)
                    .Take(MAX_EXAMPLES)
                    .ToList();
                fields.Add(new JSONField(memberName, memberType, examples));
            }

            JSONDataType type = new JSONDataType(JSONDataTypeEnumeration.Object);
            type.AssignedName = className;
            return type;
        }

        private static JSONDataTypeEnumeration GetValueKind(JToken value)
        {
            switch (value.Type)
            {
                case JTokenType.Integer:
                    long number = value.Value<long>();
                    return number >= int.MinValue && number <= int.MaxValue ? JSONDataTypeEnumeration.Integer : JSONDataTypeEnumeration.Long;
                case JTokenType.Float:
                    return JSONDataTypeEnumeration.Float;
                case JTokenType.Boolean:
                    return JSONDataTypeEnumeration.Boolean;
                case JTokenType.Date:
                    return JSONDataTypeEnumeration.Date;
                case JTokenType.String:
                case JTokenType.Guid:
                case JTokenType.Uri:
                case JTokenType.TimeSpan:
                    return JSONDataTypeEnumeration.String;
                default:
                    return JSONDataTypeEnumeration.Anything;
            }
        }

        /// <summary>
        /// Integers widen to longs and numbers to floats; any other mix of kinds is left
        /// unconstrained.
        /// </summary>
        private static JSONDataTypeEnumeration CombineKinds(JSONDataTypeEnumeration first, JSONDataTypeEnumeration second)
        {
            if (first == second)
                return first;

            JSONDataTypeEnumeration[] numbers = { JSONDataTypeEnumeration.Integer, JSONDataTypeEnumeration.Long, JSONDataTypeEnumeration.Float };
            if (numbers.Contains(first) && numbers.Contains(second))
                return first == JSONDataTypeEnumeration.Float || second == JSONDataTypeEnumeration.Float
                    ? JSONDataTypeEnumeration.Float
                    : JSONDataTypeEnumeration.Long;

            return JSONDataTypeEnumeration.NonConstrained;
        }

        private static JSONDataTypeEnumeration GetNullableKind(JSONDataTypeEnumeration kind)
        {
            switch (kind)
            {
                case JSONDataTypeEnumeration.Integer:
                    return JSONDataTypeEnumeration.NullableInteger;
                case JSONDataTypeEnumeration.Long:
                    return JSONDataTypeEnumeration.NullableLong;
                case JSONDataTypeEnumeration.Float:
                    return JSONDataTypeEnumeration.NullableFloat;
                case JSONDataTypeEnumeration.Boolean:
                    return JSONDataTypeEnumeration.NullableBoolean;
                case JSONDataTypeEnumeration.Date:
                    return JSONDataTypeEnumeration.NullableDate;
                default:
                    return kind;
            }
        }

        private static string WriteClasses(string nameSpace, List<KeyValuePair<string, List<JSONField>>> classes)
        {
            StringBuilder source = new StringBuilder();
            source.AppendLine("using System;");
            source.AppendLine("using System.Collections.Generic;");
            source.AppendLine();
            source.AppendLine("namespace " + nameSpace);
            source.AppendLine("{");

            for (int i = 0; i < classes.Count; i++)
            {
                if (i > 0)
                    source.AppendLine();

                string className = classes[i].Key;
                source.AppendLine("    [Serializable]");
                source.AppendLine("    public class " + className);
                source.AppendLine("    {");

                string[] memberNames = GetMemberNames(className, classes[i].Value);
                for (int j = 0; j < memberNames.Length; j++)
                    source.AppendLine("        public " + JSONField.GetTypeName(classes[i].Value[j].Type) + " " + memberNames[j] + " { get; set; }");

                source.AppendLine("    }");
            }

            source.AppendLine("}");
            return source.ToString();
        }

        /// <summary>
        /// The property names of a class's members, in their order: a member may not have its
        /// class's name, nor the name of another member.
        /// </summary>
        public static string[] GetMemberNames(string className, List<JSONField> fields)
        {
            HashSet<string> memberNames = new HashSet<string>(StringComparer.Ordinal) { className };
            List<string> result = new List<string>();
            foreach (JSONField field in fields)
            {
                string memberName = MakeIdentifier(field.MemberName, false);
                string uniqueName = memberName;
                for (int n = 1; memberNames.Contains(uniqueName); n++)
                    uniqueName = memberName + n.ToString(CultureInfo.InvariantCulture);
                memberNames.Add(uniqueName);
                result.Add(uniqueName);
            }
            return result.ToArray();
        }

        /// <summary>
        /// A name without its plural "s".
        /// </summary>
        private static string GetSingularName(string name)
        {
            if (name.Length > 1 && name.EndsWith("s", StringComparison.OrdinalIgnoreCase) && !name.EndsWith("ss", StringComparison.OrdinalIgnoreCase))
                return name.Substring(0, name.Length - 1);
            return name;
        }

        /// <summary>
        /// The name, or when a class has it already or it is the excluded name, the name with the
        /// first free number from 2.
        /// </summary>
        private static string GetUniqueName(string name, HashSet<string> usedNames, string excludedName)
        {
            string unique = name;
            for (int n = 2; usedNames.Contains(unique) || string.Equals(unique, excludedName, StringComparison.OrdinalIgnoreCase); n++)
                unique = name + n.ToString(CultureInfo.InvariantCulture);
            usedNames.Add(unique);
            return unique;
        }

        /// <summary>
        /// A C# identifier from a JSON name: characters that may not stand in an identifier are
        /// dropped (a class name also starts upper case after each of them), a leading digit or a
        /// keyword gets an underscore first.
        /// </summary>
        private static string MakeIdentifier(string name, bool pascalCase)
        {
            StringBuilder identifier = new StringBuilder();
            bool upperNext = pascalCase;
            foreach (char c in name ?? string.Empty)
            {
                if (char.IsLetterOrDigit(c) || c == '_')
                {
                    identifier.Append(upperNext ? char.ToUpperInvariant(c) : c);
                    upperNext = false;
                }
                else
                {
                    upperNext = pascalCase;
                }
            }

            string result = identifier.ToString();
            if (result.Length == 0)
                result = pascalCase ? "Item" : "Value";
            if (char.IsDigit(result[0]) || Keywords.Contains(result))
                result = "_" + result;
            return result;
        }

        private static readonly HashSet<string> Keywords = new HashSet<string>(StringComparer.Ordinal)
        {
            "abstract", "as", "base", "bool", "break", "byte", "case", "catch", "char", "checked", "class", "const",
            "continue", "decimal", "default", "delegate", "do", "double", "else", "enum", "event", "explicit", "extern",
            "false", "finally", "fixed", "float", "for", "foreach", "goto", "if", "implicit", "in", "int", "interface",
            "internal", "is", "lock", "long", "namespace", "new", "null", "object", "operator", "out", "override",
            "params", "private", "protected", "public", "readonly", "ref", "return", "sbyte", "sealed", "short",
            "sizeof", "stackalloc", "static", "string", "struct", "switch", "this", "throw", "true", "try", "typeof",
            "uint", "ulong", "unchecked", "unsafe", "ushort", "using", "virtual", "void", "volatile", "while"
        };
    }
}
