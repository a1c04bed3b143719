/*
 * Holds a value of either a defined type or a native type recorded by its full name, with its
 * field values as an array of DataPair. The internal constructors set Type or NativeTypeName
 * depending on the kind of type passed, and GetDataType turns them back into a DecisionsType,
 * checking Type first.
 */
using System;
using System.Runtime.Serialization;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.ServiceLayer.Services.ContextData;
using TorveNor.Utilities;

namespace TorveNor.Design.Flow.Mapping
{
    [Writable]
    [DataContract]
    public sealed class DynamicObject
    {
        private DecisionsDefinedType type;
        private DataPair[] data;

        public DynamicObject()
        {
        }

        internal DynamicObject(DecisionsDefinedType type)
        {
            this.Type = type;
            this.Data = new DataPair[]{};
        }

        /// <summary>
        /// If t is neither a DecisionsDefinedType nor a QuameVex, both Type and NativeTypeName stay
        /// null. GetDataType then throws, or returns null when errors are turned off.
        /// </summary>
        internal DynamicObject(DecisionsType t)
        {
            if (t is DecisionsDefinedType)
                this.Type = (DecisionsDefinedType)t;
            else if (t is QuameVex)
                this.NativeTypeName = ((QuameVex) t).FullName;
            
            this.Data = new DataPair[]{};
        }

		[DataMember]
        [WritableValue]
        public DecisionsDefinedType Type
        {
            get { return type; }
            set { type = value; }
        }

        [DataMember]
        [WritableValue]
        public string NativeTypeName { get; set; }

		[DataMember]
        [WritableValue]
        public DataPair[] Data
        {
            // Never returns null. An unset field yields a new empty array on each read, and that
            // array is not stored.
            get { return data ?? new DataPair[]{}; }
            set { data = value; }
        }

        public DecisionsType GetDataType(bool throwErrorOnNotFound = true)
        {
            if (this.Type != null)
                return this.Type;

            if (this.NativeTypeName != null)
            {
                // The name is looked up again on every call, because nothing is cached. If the
                // name no longer resolves, the code falls through to the error path below.
                var type = TypeUtilities.FindTypeByFullName(this.NativeTypeName);
                if (type != null)
                {
                    return new QuameVex(type);
                }
            }

            if (throwErrorOnNotFound)
                throw new Exception("Could not find type for dynamic object");

            return null;
        }
    }
}
