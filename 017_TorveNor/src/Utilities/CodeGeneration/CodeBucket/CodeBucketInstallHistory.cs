/*
 * Stored record of one assembly install, mapped by the ORM attributes. Id is the primary key, and
 * each other marked property is a stored field: path, size and write time, install time, machine,
 * and type and service counts.
 */
using TorveNor.Data.ORMapper;
using System;
using System.Xml.Serialization;

namespace TorveNor.Utilities.CodeGeneration.CodeBucket
{
    [ORMEntity]
    public class CodeBucketInstallHistory : BaseORMEntity
    {
        [ORMPrimaryKeyField]
        public string Id { get; set; }
        [ORMField]
        public string AssemblyPath { get; set; }
        [ORMField]
        public DateTime InstallDate { get; set; }
        [ORMField]
        public DateTime AssemblyWriteTime { get; set; }
        [ORMField]
        public long FileSize { get; set; }
        [ORMField]
        public string MachineName { get; set; }
        [ORMField]
        public int TypeCount { get; set; }
        [ORMField]
        public int ServicesCount { get; set; }

        public CodeBucketInstallHistory()
        {

        }
    }
}
