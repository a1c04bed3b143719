/*
 * Gives a short serializable reference to an entity: its name, ID, full type name and icon. The
 * dependency lists in the details payload use it.
 */
using System;
using System.Runtime.Serialization;
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.ServiceLayer.Services.Image;
using TorveNor.ServiceLayer.Utilities;

namespace TorveNor.ServiceLayer.Services.EntityDetails
{
    [DataContract]
    public class EntityHeaderDto
    {
        public EntityHeaderDto()
        {
        }

        /// <summary>
        /// The icon is looked up under the runtime type's full name and the entity ID, using the
        /// current user's context.
        /// </summary>
        public EntityHeaderDto(AbstractEntity entity)
        {
            this.Name = entity.EntityName;
            this.EntityId = entity.GetEntityId();
            this.TypeName = entity.GetType().FullName;
            this.Icon = FolderService.Instance.GetImageForAnyEntity(UserContextHolder.GetCurrent(), this.TypeName, this.EntityId, EntityImageType.Icon);
        }

        [DataMember]
        public String Name { get; set; }

        [DataMember]
        public ImageInfo Icon { get; set; }

        [DataMember]
        public String EntityId { get; set; }

        [DataMember]
        public String TypeName { get; set; }
    }
}
