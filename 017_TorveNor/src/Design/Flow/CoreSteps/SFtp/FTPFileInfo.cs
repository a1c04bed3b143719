/*
 * Plain data holder for a name, file and directory flags, created and modified times and a 64-bit
 * size. Each property is marked for both writable configuration storage and data contract
 * serialization.
 */
using System;
using TorveNor.Design.ConfigurationStorage;
using TorveNor.Design.ConfigurationStorage.Attributes;
using System.Runtime.Serialization;

namespace TorveNor.Design.Flow.CoreSteps.SFtp
{
    [Writable]
    [DataContract]
    public class FTPFileInfo
    {
        [WritableValue]
        [DataMember]
        public String Name { get; set; }
        /// <summary>
        /// IsFile and IsDirectory are separate settable flags, and nothing here keeps them mutually
        /// exclusive.
        /// </summary>
        [WritableValue]
        [DataMember]
        public Boolean IsFile { get; set; }
        
        [WritableValue]
        [DataMember]
        public Boolean IsDirectory { get; set; }
        [WritableValue]
        [DataMember]
        public DateTime Created { get; set; }
        [WritableValue]
        [DataMember]
        public DateTime Modified { get; set; }
        [WritableValue]
        [DataMember]
        public Int64 Size { get; set; }
    }
}
