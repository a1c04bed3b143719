/*
 * Carries name/value pairs tagged with a type, held either as a defined type or as a native type's
 * full name, and serialized through its data contract members. GetDataType resolves that type,
 * preferring the defined type and otherwise looking up the native name. ToString builds a short,
 * length-capped preview of the non-blank values.
 */
using TorveNor.ServiceLayer.Services.ContextData;
using TorveNor.Utilities;
using System;
using System.Runtime.Serialization;
using System.Text;
using TorveNor.Design.ConfigurationStorage.Attributes;

namespace TorveNor.Design.Flow.Mapping
{
	[DataContract]
    [Writable]
    public sealed class DynamicObject
    {
        public DynamicObject()
        { }

        internal DynamicObject(DecisionsDefinedType type)
        {
            Type = type;
            Data = new DataPair[0];
        }

        /// <summary>
        /// A defined type is kept directly, while a QuameVex contributes only its full name for
        /// GetDataType to rebuild later; any other type leaves both unset.
        /// </summary>
        internal DynamicObject(DecisionsType t)
        {
            if (t is DecisionsDefinedType)
            {
                Type = (DecisionsDefinedType)t;
            }
            else if (t is QuameVex)
            {
                NativeTypeName = ((QuameVex)t).FullName;
            }
            Data = new DataPair[0];
        }

		private DecisionsDefinedType type;
        [DataMember]
        [WritableValue]
		public DecisionsDefinedType Type
		{
			get { return type; }
			set { type = value; }
		}

		[DataMember]
		[WritableValue]
		public String NativeTypeName { get; set; }

		private DataPair[] data;
		[DataMember]
        [WritableValue]
		public DataPair[] Data
		{
			get
			{
				// Never returns null, so callers can enumerate Data even when the field was never
				// set or was set to null.
				return data ?? new DataPair[] {};
			}
			set { data = value; }
		}

        public DecisionsType GetDataType(bool throwErrorOnNotFound = true)
        {
            // Type wins when both Type and NativeTypeName are set.
            if (this.Type != null)
                return this.Type;
            if (this.NativeTypeName != null)
            {
                Type found = TypeUtilities.FindTypeByFullName(this.NativeTypeName, true);
                if (found != null)
                    return new QuameVex(found);
            }
            if (throwErrorOnNotFound)
                throw new LoggedException("Could not find type for dynamic object");
            else return null;
        }


        public override String ToString()
        {
            var result = new StringBuilder();
            result.Append("[");
            foreach (var dp in Data ?? new DataPair[] {})
            {
                // The cap is checked before appending, so the output can run past 400 characters
                // by one entry.
                if (result.Length > 400)
                    break;
                if (!String.IsNullOrWhiteSpace(dp.OutputValue?.ToString()))
                    result.Append(dp.Name).Append(":")
                        .Append(StringUtils.CreateShortVariableName(dp.OutputValue?.ToString() ?? String.Empty, 25, 17))
                        .Append(" | ");
            }

            // Length 1 means only the opening bracket was written, because no pair had a non-blank
            // value.
            if (result.Length == 1)
                result.Append("No Data");

            result.Append("]");
            return result.ToString();
        }
    }
}
