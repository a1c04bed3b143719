/*
 * A name paired with an arbitrary value, serializable as a data contract and through IWritable;
 * Save stores the value's runtime type next to it so Read can restore that type.
 */
using TorveNor.Data.Messages.UI;
using TorveNor.Design.ConfigurationStorage;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Net;
using TorveNor.ServiceLayer.Actions.Admin.Messages.UI;
using TorveNor.ServiceLayer.Actions.Common;
using TorveNor.Utilities;
using Newtonsoft.Json;
using System;
using System.Runtime.Serialization;

namespace TorveNor.ServiceLayer.Services.ContextData
{
    [Writable]
    [DataContract]
    [KnownType("GetKnownTypes")]
    public class DataPair : IWritable
    {
        public DataPair()
        {
        }
        public DataPair(string name, object value)
        {
            Name = name;
            OutputValue = value;
        }

        [DataMember]
        [WritableValue]
        public string Name { get; set; }

        [DataMember]
        public object OutputValue { get; set; }

        /// <summary>
        /// Named by the KnownType attribute; returns the types registered under this class's full
        /// name, so DataContractSerializer can handle the object-typed OutputValue.
        /// </summary>
        public static Type[] GetKnownTypes()
        {
            return DynamicKnownTypes.GetInstance().GetKnownTypes(typeof(DataPair).FullName);
        }

        #region IWritable Members

        public void Read(ReadStream stream)
        {
            // No stored type means Save met a null value and wrote nothing, so OutputValue is
            // reset to null.
            if (!stream.ContainsValue("OutputValue_type"))
            {
                OutputValue = null;
            }
            else
            {
                Type outputValueType = TypeUtilities.FindTypeByFullName(stream.GetValue<string>("OutputValue_type"), true);
                OutputValue = stream.GetValue("OutputValue", outputValueType);
            }
        }

        public void Save(WriteStream stream)
        {
            if (OutputValue == null)
                return;


            Type serializationType = OutputValue.GetType();
            // The assembly-qualified name is written so Read can look the type up before reading
            // the value.
            stream.Add("OutputValue_type", serializationType.AssemblyQualifiedName);
            stream.Add("OutputValue", OutputValue);
        }

        #endregion
    }
}
