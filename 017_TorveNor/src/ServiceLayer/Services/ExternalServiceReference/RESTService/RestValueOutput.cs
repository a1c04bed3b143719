using TorveNor.Data.ORMapper;
using TorveNor.Design.ConfigurationStorage.Attributes;
using System.Runtime.Serialization;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Design.Properties;

namespace TorveNor.ServiceLayer.Services.ExternalServiceReference.RESTService
{
    /// <summary>
    /// Stored output value of a REST service reference, one row per value, joined to the
    /// reference on rest_service_id.
    /// </summary>
    [ORMEntity, DataContract]
    [Writable]
    [Exportable]
    public class RestValueOutput : BaseORMEntity
    {
        [ORMPrimaryKeyField]
        [WritableValue]
        private string restValueOutputId;

        [DataMember]
        [PropertyHidden]
        public string RestValueOutputId
        {
            get
            {
                return restValueOutputId;
            }
            set
            {
                this.restValueOutputId = value;
            }
        }
    }
}
