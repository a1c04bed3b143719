using System;
using System.Linq;
using TorveNor.Design.Flow.Mapping;

namespace TorveNor.Utilities
{
    /// <summary>
    /// Type names for generated code. An instance is handed to the code templates as "helper".
    /// </summary>
    public class GeneratorHelper
    {
        /// <summary>
        /// The type as C# source names it, with namespace ("System.String"), and "[]" after it for
        /// a list.
        /// </summary>
        public static string GetFullTypeName(Type type, bool isList)
        {
            if (type == null)
            {
                throw new ArgumentNullException("type");
            }
            return type.GetCSharpTypeName() + (isList ? "[]" : string.Empty);
        }

        /// <summary>
        /// The native type of the description when it has one; otherwise the name of its data
        /// type. "[]" follows for a list.
        /// </summary>
        public static string GetFullTypeName(DataDescription dataDescription)
        {
            if (dataDescription == null)
            {
                throw new ArgumentNullException("dataDescription");
            }
            Type nativeType = dataDescription.Type == null ? null : dataDescription.Type.GetNativeType();
            if (nativeType != null)
            {
                return GetFullTypeName(nativeType, dataDescription.IsList);
            }
            return dataDescription.FullTypeName + (dataDescription.IsList ? "[]" : string.Empty);
        }

        /// <summary>
        /// A member's custom attribute as C# source: the attribute type with its arguments, each
        /// written as given ("[Required]", "[StringLength(20)]").
        /// </summary>
        public string GetAttributeCode(TorveNor.Design.DataStructure.CustomAttributeDefinition attribute)
        {
            string arguments = attribute.Arguments == null || attribute.Arguments.Length == 0 ? string.Empty : "(" + string.Join(", ", attribute.Arguments) + ")";
            return "[" + attribute.AttributeTypeName + arguments + "]";
        }

        /// <summary>
        /// True when the loaded type of this name is a value type that is not already nullable.
        /// </summary>
        public bool IsValueType(string typeName)
        {
            Type type = string.IsNullOrEmpty(typeName) ? null : TypeUtilities.FindTypeByFullName(typeName, true);
            return type != null && type.IsValueType && Nullable.GetUnderlyingType(type) == null;
        }

        /// <summary>
        /// True when the loaded type of this name holds an ORM primary key field, so that a class
        /// generated on it declares none of its own.
        /// </summary>
        public bool HasPrimaryKey(string typeName)
        {
            Type type = string.IsNullOrEmpty(typeName) ? null : TypeUtilities.FindTypeByFullName(typeName, true);
            return type != null && Data.DataUtilities.GetDataMemberAccessorsForClass(type, true, false).Any(m => TorveNor.Data.ORMapper.ORMFieldAttribute.Of(m) is TorveNor.Data.ORMapper.ORMPrimaryKeyFieldAttribute);
        }
    }
}
