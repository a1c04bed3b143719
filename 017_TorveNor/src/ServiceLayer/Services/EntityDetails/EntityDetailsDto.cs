/*
 * Is the complete payload for an entity-details page: identity, actions, thumbnail, dependency
 * lists in both directions, and either generic details or custom view data. It is filled by
 * PlatformEntityDetailsProvision.GetEntityDetailsDto.
 */
using System.Runtime.Serialization;
using TorveNor.ServiceLayer.Actions;
using TorveNor.ServiceLayer.Services.Image;

namespace TorveNor.ServiceLayer.Services.EntityDetails
{
    #region EntityDetailsDto

    [DataContract]
    public class EntityDetailsDto
    {
        [DataMember]
        public string EntityId { get; set; }

        [DataMember] 
        public string TypeName { get; set; }

        [DataMember]
        public string ShortTypeName { get; set; }

        [DataMember] 
        public ActionHeader[] Actions { get; set; }

        [DataMember] 
        public ImageInfo Thumbnail { get; set; }

        /// <summary>
        /// True when the entity implements IValidationSource, which tells the client that a
        /// separate validation-issues request will succeed.
        /// </summary>
        [DataMember] 
        public bool LoadValidationIssues { get; set; }

        [DataMember]
        public EntityHeaderDto[] DependencyFrom { get; set; }

        [DataMember]
        public EntityHeaderDto[] DependencyTo { get; set; }

        /// <summary>
        /// Set only when the entity does not supply custom view data; otherwise CustomViewData is
        /// set instead.
        /// </summary>
        [DataMember]
        public PlatformEntityDetails Data { get; set; }

        [DataMember]
        public EntityDetailsViewData CustomViewData { get; set; }
    }
    #endregion
}
