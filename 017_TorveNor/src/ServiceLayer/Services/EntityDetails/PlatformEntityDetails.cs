/*
 * Is the base details payload for any platform entity: short name, description and the
 * attribute-selected property list.
 */
using System.Runtime.Serialization;
using TorveNor.ServiceLayer.Services.ContextData;
using TorveNor.ServiceLayer.Utilities;

namespace TorveNor.ServiceLayer.Services.EntityDetails
{
    #region PlatformEntityDetails

    /// <summary>
    /// These KnownType entries let the derived details types be serialized wherever this base type
    /// is declared, such as EntityDetailsDto.Data.
    /// </summary>
    [DataContract]
    [KnownType(typeof(ElementRegistrationDetails))]
    [KnownType(typeof(AbstractFolderEntityDetails))]
    [KnownType(typeof(DocumentDetails))]
    public class PlatformEntityDetails
    {
        [DataMember]
        public string EntityName { get; set; }
        [DataMember]
        public string EntityDescription { get; set; }
        [DataMember]
        public DataPair[] EntityProperties { get; set; }

        public PlatformEntityDetails()
        {
            
        }
        /// <summary>
        /// The properties are collected by reflection through
        /// PlatformEntityDetailsProvision.GetEntityProperties.
        /// </summary>
        public PlatformEntityDetails(IPlatformEntity platformEntity)
        {
            this.EntityName = platformEntity.GetEntityShortName();
            this.EntityDescription = platformEntity.GetEntityDescription();
            this.EntityProperties = PlatformEntityDetailsProvision.GetEntityProperties(platformEntity);
        }
    }
    #endregion
}
