/*
 * Name/value string pair, marked both as a data contract and as writable, used for webhook headers
 * and body entries. Its IWritable Read and Save handle only Value, stored under "OutputValue" with
 * the value's type name under "OutputValue_type", and not Name. Equality compares both strings,
 * while the hash uses Name alone.
 */
using TorveNor.Design.ConfigurationStorage;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Properties;
using TorveNor.ServiceLayer.Actions;
using TorveNor.ServiceLayer.Actions.Common;
using TorveNor.ServiceLayer.Services.ClientEvents;
using TorveNor.ServiceLayer.Services.ContextData;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Utilities;
using Newtonsoft.Json;
using System;
using System.Runtime.Serialization;

namespace TorveNor.Design.WebHooks
{
    [DataContract]
    [Writable]
    public class HttpDataPair : IWritable, IPlatformEvent
    {
        private static Log log = new Log("Service Layer");
        public HttpDataPair() { }
        public HttpDataPair(string name, string value)
        {
            Name = name;
            Value = value;
        }

        [DataMember]
        [WritableValue]
        public string Name { get; set; }
        [DataMember]
        [WritableValue]
        public string Value { get; set; }

        /// <summary>
        /// Converts the string Value to T through TypeUtilities.ChangeType. The overload taking a
        /// default returns it only when Value is null; a non-null value that cannot be converted is
        /// left to ChangeType.
        /// </summary>
        public T GetValue<T>()
        {
            return (T)TypeUtilities.ChangeType(Value, typeof(T));
        }

        public T GetValue<T>(T defaultValue)
        {
            if (Value == null)
                return defaultValue;
            return (T)TypeUtilities.ChangeType(Value, typeof(T));
        }

        /// <summary>
        /// An absent type key means Save wrote nothing, so Value becomes null. A type name that is
        /// present but null, or one TypeUtilities cannot resolve, throws LoggedException. The
        /// resolved type is only checked, and the value is always read back as a string.
        /// </summary>
        public void Read(ReadStream stream)
        {
            if (!stream.ContainsValue("OutputValue_type"))
            {
                Value = null;
                return;
            }
            string outputValueType = stream.GetValue<string>("OutputValue_type");

            if (outputValueType == null)
            {
                throw new LoggedException("Type not specified in data pair");
            }

            Type t = TypeUtilities.FindTypeByFullName(outputValueType, true);

            if (t == null)
            {
                throw new LoggedException("Could not find type: " + outputValueType + " in data pair");
            }

            Value = stream.GetValue<string>("OutputValue");
        }

        public void Save(WriteStream stream)
        {
            // A null Value writes no keys at all, which Read turns back into null.
            if (Value == null)
                return;

            Type t = Value.GetType();

            stream.Add("OutputValue_type", t.AssemblyQualifiedName);
            stream.Add("OutputValue", Value);
        }
        public override string ToString()
        {
            return string.Format("{0}: {1}", Name, Value);
        }
        /// <summary>
        /// Two pairs are equal when both Name and Value match as strings; otherwise the method
        /// falls back to base reference equality.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (obj is HttpDataPair)
            {
                HttpDataPair pair = obj as HttpDataPair;
                if (pair.Name == Name && pair.Value == Value)
                {
                    return true;
                }
            }
            return base.Equals(obj);
        }
        public override int GetHashCode()
        {
            // The hash uses only Name, so pairs that are Equal by Name and Value hash alike.
            if(Name != null)
            {
                return Name.GetHashCode();
            }
            return base.GetHashCode();
        }
    }
}
