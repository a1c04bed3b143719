using System;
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
    }
}
