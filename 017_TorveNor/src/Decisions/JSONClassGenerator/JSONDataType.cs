using System;

namespace Decisions.JSONClassGenerator
{
    /// <summary>
    /// The type inferred for a JSON value: its kind, the element type of arrays and dictionaries,
    /// and for objects the name of the class generated for it.
    /// </summary>
    public class JSONDataType
    {
        public JSONDataType(JSONDataTypeEnumeration type)
        {
            this.Type = type;
        }

        public JSONDataType(JSONDataTypeEnumeration type, JSONDataType internalType)
            : this(type)
        {
            this.InternalType = internalType;
        }

        public JSONDataTypeEnumeration Type { get; set; }

        /// <summary>
        /// The element type of an Array or the value type of a Dictionary.
        /// </summary>
        public JSONDataType InternalType { get; set; }

        /// <summary>
        /// The name of the class generated for an Object.
        /// </summary>
        public string AssignedName { get; set; }
    }
}
