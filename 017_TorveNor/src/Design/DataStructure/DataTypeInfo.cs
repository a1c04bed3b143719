/*
 * Serializable summary of a data type: its class name and capability flags.
 */
using System;
using System.Runtime.Serialization;

namespace TorveNor.Design.DataStructure
{
    [DataContract]
    public class DataTypeInfo
    {
        /// <summary>
        /// Rejects a null or empty name with ArgumentException, so each instance built here has a
        /// ClassName; the property setter itself does no such check.
        /// </summary>
        public DataTypeInfo(string className)
        {
            if (string.IsNullOrEmpty(className))
                throw new ArgumentException("className cannot be null nor empty", "className");

            ClassName = className;
        }

        [DataMember]
        public string ClassName { get; set; }

        [DataMember]
        public bool IsORMReady { get; set; }

        [DataMember]
        public bool CanBeSuperClass { get; set; }

        [DataMember]
        public bool IsSimpleType { get; set; }
        
    }
}
