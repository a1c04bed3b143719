/*
 * Stores a raw byte payload for the ORM, keyed by ComponentConfigDataID and excluded from the ORM
 * cache.
 */
using TorveNor.Utilities;
using System.IO.Compression;
using System.Runtime.Serialization;
using TorveNor.Data.ORMapper;
using TorveNor.Design.ConfigurationStorage;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Form;
using TorveNor.Design.Properties;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Utilities.Data.ObjectComparison;
using TorveNor.ServiceLayer.Services;

namespace TorveNor.ServiceLayer.Services.ConfigurationStorage
{
    /// <summary>
    /// DoNotCache keeps these payload rows out of the ORM cache. For MSSQL, rows are deleted by the
    /// trigger that ORMElementRegistrationTriggerAttribute builds when the owning registration is
    /// deleted.
    /// </summary>
    [ORMEntity(CachePolicy = ORMCachePolicy.DoNotCache)]
    [DataContract]
    [Writable]
    [Exportable]
    public class ElementConfigurationData : BaseORMEntity
    {
        [ORMPrimaryKeyField]
        [WritableValue]
        string componentConfigDataID;
        [ORMField]
        [WritableValue]
        byte[] data;

        [DataMember]
        public string ComponentConfigDataID
        {
            get
            {
                return this.componentConfigDataID;
            }
            set
            {
                this.componentConfigDataID = value;
            }
        }
        [DataMember]
        public byte[] Data
        {
            get
            {
                return this.data;
            }
            set
            {
                this.data = value;
            }
        }
    }
}
