/*
 * Serializable data contracts for entities returned by searches and for sub-folder listings.
 * PlatformEntityData carries an entity's identity, names, audit fields and state. Its Type and Id
 * are what FolderService is asked about when an icon URL or an action list is needed, and equality
 * is based on them too. SubFolderInfo pairs a folder id with a name.
 */
using TorveNor.Data.ORMapper;
using TorveNor.ServiceLayer.Actions;
using TorveNor.ServiceLayer.Services.Image;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Utilities;
using System;
using System.Runtime.Serialization;

namespace TorveNor.ServiceLayer.Services.Folder
{
    [DataContract]
    public class PlatformEntityData : IPlatformEntity, IPlatformEntityInfo
    {
        public PlatformEntityData() { }
        /// <summary>
        /// Sets only the identity fields; the description, audit fields and state keep their
        /// defaults.
        /// </summary>
        public PlatformEntityData(string id, string name, string type, string shortTypeName)
        {
            this.Id = id;
            this.Name = name;
            this.Type = type;
            this.ShortTypeName = shortTypeName;
        }

        [DataMember]
        public string Id { get; set; }
        [DataMember]
        public string Name { get; set; }
        [DataMember]
        public string Description { get; set; }
        /// <summary>
        /// A full type name; GetEntityShortName resolves it to a System.Type.
        /// </summary>
        [DataMember]
        public string Type { get; set; }
        [DataMember]
        public string ShortTypeName { get; set; }
        [DataMember]
        public string EntityImageId { get; set; }
        [DataMember]
        public string CreatedBy { get; set; }
        [DataMember]
        public string ModifiedBy { get; set; }
        [DataMember]
        public DateTime CreatedOnDate { get; set; }
        [DataMember]
        public DateTime ModifiedDate { get; set; }
        [DataMember]
        public bool Hidden { get; set; }
        [DataMember]
        public string State { get; set; }
        [DataMember]
        public string FullPath { get; set; }

        /// <summary>
        /// Cache for IconImageUrl. Only the getter fills it, because the setter ignores its value.
        /// </summary>
        string iconImageUrl;
        [DataMember]
        public string IconImageUrl
        {
            get
            {
                if (iconImageUrl != null)
                {
                    return iconImageUrl;
                }
                // Without an Id nothing is looked up and null is returned, so a later read tries
                // again.
                if (this.Id != null)
                {
                    ImageInfo imageInfo = FolderService.Instance.GetImageForAnyEntity(UserContextHolder.GetCurrent(),
                        Type, Id, EntityImageType.Icon);
                    // Requests a 48 by 48 URL with the given colour string. If no image is found,
                    // the cache stays null and the lookup repeats on the next read.
                    iconImageUrl = imageInfo?.GetRelativeURL(48, 48, "#808080");
                }
                return iconImageUrl;
            }
            set
            {
                // Needed for backwards compat.
            }
        }

        public string GetEntityShortName()
        {
            // Returns the simple name of the resolved type, or an empty string when Type is empty
            // or cannot be resolved.
            if (!string.IsNullOrEmpty(Type))
            {
                System.Type t = TypeUtilities.FindTypeByFullName(Type, true);

                if (t != null)
                {
                    return t.Name;
                }
            }
            return string.Empty;
        }

        public string GetEntityDescription()
        {
            return this.Description;
        }

        public BaseActionType[] GetEntityActions(AbstractUserContext userContext, EntityActionType[] types)
        {
            // An entity without an Id has no actions, and the service is not called.
            if (string.IsNullOrEmpty(Id))
            {
                return new BaseActionType[0];
            }
            return FolderService.Instance.GetActionsForAnyEntity(userContext, types, Type, Id);
        }

        /// <summary>
        /// Two entries are equal when their Type and Id match, whatever their other fields hold.
        /// Any other object falls back to reference equality.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (obj is PlatformEntityData)
            {
                PlatformEntityData other = obj as PlatformEntityData;

                return other.Type == this.Type && other.Id == this.Id;
            }
            return base.Equals(obj);
        }
    }

    [DataContract]
    public class SubFolderInfo
    {
        [DataMember]
        public string FolderId { get; set; }
        [DataMember]
        public string EntityName { get; set; }
    }
}
