/*
 * Describes one member found while inferring C# classes from JSON: its JSON name, its member name
 * (initially the same), its inferred type and its sample values. GetTypeName turns an inferred
 * JSON type into C# type text and recurses through arrays and dictionaries.
 */
using System;
using System.Collections.Generic;

namespace Decisions.JSONClassGenerator
{
    public class JSONField
    {
        public JSONField(string jsonMemberName, JSONDataType type, IList<Object> Examples)
        {
            this.JsonMemberName = jsonMemberName;
            this.MemberName = jsonMemberName;
            this.Type = type;
            // The Examples list is kept by reference, not copied, so later changes made by the
            // caller show through.
            this.Examples = Examples;
        }

        public string MemberName { get; private set; }
        public string JsonMemberName { get; private set; }

        public JSONDataType Type { get; private set; }

        public IList<Object> Examples { get; private set; }

        public static string GetTypeName(JSONDataType type)
        {
            switch (type.Type)
            {
                case JSONDataTypeEnumeration.Anything:
                    return "string";
                case JSONDataTypeEnumeration.Array:
                    // The element type text gets "[]" appended. An Array of Integer gives "int[]",
                    // and an Array of Array of Date gives "DateTime[][]".
                    return GetTypeName(type.InternalType) + "[]";
                case JSONDataTypeEnumeration.Dictionary:
                    // Keys are always string. A Dictionary whose values are NullableLong gives
                    // "Dictionary<string, long?>".
                    return "Dictionary<string, " + GetTypeName(type.InternalType) + ">";
                case JSONDataTypeEnumeration.Boolean:
                    return "bool";
                case JSONDataTypeEnumeration.Float:
                    return "double";
                case JSONDataTypeEnumeration.Integer:
                    return "int";
                case JSONDataTypeEnumeration.Long:
                    return "long";
                case JSONDataTypeEnumeration.Date:
                    return "DateTime";
                case JSONDataTypeEnumeration.NonConstrained:
                    return "string";
                case JSONDataTypeEnumeration.NullableBoolean:
                    return "bool?";
                case JSONDataTypeEnumeration.NullableFloat:
                    return "double?";
                case JSONDataTypeEnumeration.NullableInteger:
                    return "int?";
                case JSONDataTypeEnumeration.NullableLong:
                    return "long?";
                case JSONDataTypeEnumeration.NullableDate:
                    return "DateTime?";
                case JSONDataTypeEnumeration.NullableSomething:
                    return "string";
                case JSONDataTypeEnumeration.Object:
                    // Object types use the name assigned during generation rather than a fixed
                    // keyword.
                    return type.AssignedName;
                case JSONDataTypeEnumeration.String:
                    return "string";
                // Any other enumeration value falls back to "string", just as Anything,
                // NonConstrained, NullableSomething and String do.
                default:
                    return "string";
            }

        }
    }
}
