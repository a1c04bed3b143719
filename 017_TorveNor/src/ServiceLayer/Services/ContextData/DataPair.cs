/*
 * Carries one named value through the service layer's serialized contracts, mostly as arrays of
 * pairs. The value is typed as object, so GetKnownTypes gives the data contract serializer the
 * runtime types it may meet, and Read/Save store the value's assembly-qualified type name next to
 * it so it can be rebuilt as the same type. Setting OutputValue turns a "/Date(ms)/" string into a
 * local DateTime, and the GetValue overloads convert the stored value to a requested type on
 * demand.
 */
using TorveNor.Design.ConfigurationStorage;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.ServiceLayer.Services.ClientEvents;
using TorveNor.Utilities;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using TypeExtensions = TorveNor.Utilities.TypeExtensions;

namespace TorveNor.ServiceLayer.Services.ContextData
{
    /// <summary>
    /// DataPair is a class that is equivalent to a KeyPair, Name and Value pair.
    /// </summary>
    [DataContract]
    [KnownType("GetKnownTypes")]
    [Writable]
    public class DataPair : IWritable, IPlatformEvent, IComparable<DataPair>
    {
        /// <summary>
        /// default constructor
        /// </summary>
        public DataPair()
        { }

        /// <summary>
        /// Goes through the OutputValue setter, so a "/Date(...)/" string passed here is already a
        /// DateTime once the pair is built.
        /// </summary>
        public DataPair(string name, object value)
        {
            Name = name;
            this.OutputValue = value;
        }

        /// <summary>
        /// Lets a pair be unpacked as var (name, value) = pair.
        /// </summary>
        public void Deconstruct(out string name, out object value)
        {
            name = Name;
            value = OutputValue;
        }

        /// <summary>
        /// Gets or sets the name.
        /// </summary>
        /// <value>The name.</value>
        [DataMember]
        [WritableValue]
        public string Name { get; set; }

        object outputValue;
        /// <summary>
        /// Gets or sets the value.
        /// </summary>
        /// <value>The value.</value>
        [DataMember]
        public object OutputValue
        {
            get { return outputValue; }
            set
            {
                this.outputValue = value;
                // Example: "/Date(1000)/" has length 12, so Substring(6, 12 - 2 - 6) takes the 4
                // characters "1000", giving one second after the Unix epoch in UTC, then converted
                // to local time.
                if (this.outputValue is string && ((string)outputValue).StartsWith("/Date("))
                {
                    DateTime epoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
                    string g = (string)outputValue;
                    long epochDate = long.Parse(g.Substring(6, g.Length - 2 - 6));
                    outputValue = epoch.AddMilliseconds(epochDate).ToLocalTime();
                }
            }
        }

        public T GetValue<T>()
        {
            return (T)TypeUtilities.ChangeType(this.OutputValue, typeof(T));
        }

        /// <summary>
        /// Only a null value yields defaultValue; a non-null value still goes through ChangeType,
        /// whatever its type.
        /// </summary>
        public T GetValue<T>(T defaultValue)
        {
            if (this.OutputValue == null)
                return defaultValue;
            return (T)TypeUtilities.ChangeType(this.OutputValue, typeof(T));
        }


        /// <summary>
        /// Named by the KnownType attribute above; returns an empty list when dynamic known types
        /// are switched off or the lookup gives null, leaving only the declared contract types.
        /// </summary>
        public static IEnumerable<Type> GetKnownTypes()
        {
            if (DataPairKnownTypes.DisableDynamicKnownTypes)
                return new Type[] { };
            IEnumerable<Type> knownTypes = DataPairKnownTypes.GetDataPairKnownTypes();
            if (knownTypes == null)
                knownTypes = new Type[] { };
            return knownTypes;
        }

        public void Read(ReadStream stream)
        {
            // Save writes nothing for a null value, so a missing type key means the value was
            // null.
            if (!stream.ContainsValue("OutputValue_type"))
            {
                this.OutputValue = null;
                return;
            }
            string typeName = stream.GetValue<string>("OutputValue_type");
            if (typeName == null)
                throw new LoggedException("Type not specified in data pair");
            Type type = TypeUtilities.FindTypeByFullName(typeName, true);
            if (type == null)
                throw new LoggedException("Could not find type: " + typeName + " in data pair");
            this.OutputValue = stream.GetValue("OutputValue", type);
        }

        public void Save(WriteStream stream)
        {
            // Null is stored as the absence of both keys, which Read maps back to null.
            if (this.OutputValue == null)
                return;
            Type type = this.OutputValue.GetType();
            stream.Add("OutputValue_type", type.AssemblyQualifiedName);
            stream.Add("OutputValue", OutputValue);
        }

        public int CompareTo(DataPair other)
        {
            if (this.Name == null && other.Name == null)
                return 0;
            // string.Compare orders a null Name before any non-null one.
            return string.Compare(this.Name, other.Name);
        }

        public override string ToString()
        {
            return string.Format("{0}: {1}", this.Name, this.OutputValue);
        }

        /// <summary>
        /// A match needs equal names and the very same value object, since == on object compares
        /// references; otherwise it falls back to base.Equals.
        /// </summary>
        public override bool Equals(object obj)
        {
            if(obj is DataPair)
            {
                DataPair datapair = obj as DataPair;
                if(datapair.Name == this.Name && datapair.OutputValue == this.OutputValue)
                {
                    return true;
                }
            }
            return base.Equals(obj);
        }

        /// <summary>
        /// Hashes on Name alone, so pairs that are Equal by name and value share a hash.
        /// </summary>
        public override int GetHashCode()
        {
            if (this.Name != null)
                return this.Name.GetHashCode();
            return base.GetHashCode();
        }

        private static Log log = new Log("Service Layer");

        /// <summary>
        /// Gets the value from an array of DataPair using the name and ensure the type is the given type.
        /// This is useful when dealing with DataPair[] context, the name/Type should be simular to a method parameter name/Type.
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="pairs"></param>
        /// <param name="name"></param>
        /// <returns></returns>
        public static T GetValue<T>(DataPair[] pairs, string name)
        {
            DataPair pair = pairs.FirstOrDefault(item => item.Name == name);
            return pair.GetValue<T>();
        }
    }


}
