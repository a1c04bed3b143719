using System;
using TorveNor.Utilities.Xml;
using System.Runtime.Serialization;
using TorveNor.Data.DataTypes;
using System.Xml.Serialization;

namespace Decisions.DesignerRepository
{
    /// <summary>
    /// File content sent with the server path and the time it was written on the server.
    /// </summary>
    [DataContract]
    public class ServerFileData: FileData
    {
        /// <summary>
        /// The path on the server to this file (module path, asset directory, etc)
        /// </summary>
        [DataMember]
        public string FilePath { get; set; }

        /// <summary>
        /// The time that this file was written on the server
        /// </summary>
        [DataMember]
        public DateTime ServerFileTime { get; set; }

        /// <summary>
        /// FilePath stays null unless the four-argument constructor is used.
        /// </summary>
        public ServerFileData(string fileName, byte[] fileContent, DateTime serverFileTime) : base(fileName, fileContent)
        {
            ServerFileTime = serverFileTime;
        }

        public ServerFileData(string fileName, byte[] fileContent, DateTime serverFileTime, string filePath)
            : this (fileName, fileContent, serverFileTime)
        {            
            FilePath = filePath;
        }
     }
}
