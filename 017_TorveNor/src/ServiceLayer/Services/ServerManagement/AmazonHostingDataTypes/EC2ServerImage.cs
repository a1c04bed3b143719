/*
 * Hosting definition persisted through the ORM and serialised as a data contract, adding an image
 * identifier that serves as its primary key.
 */
using TorveNor.Data.ORMapper;
using System.Runtime.Serialization;
using TorveNor.Design.Properties;
using TorveNor.ServiceLayer.Services.ServerManagement.Servers;

namespace TorveNor.ServiceLayer.Services.ServerManagement.AmazonHostingDataTypes
{
    /// <summary>
    /// The identifier is shown under Host Settings and is also its DataMember.
    /// </summary>
    [ORMEntity]
    [DataContract]
    public class EC2ServerImage : HostingHostDefinition
    {
        //The Entity Properties            
        [ORMPrimaryKeyField]
        [DataMember]
        [TorveNor.Design.Properties.PropertyClassification(new string[] { "Host Settings" }, "EC2 Server Image ID", 0)]
        public string EC2ServerImageId { get; set; }
    }
}
