/*
 * Describes one change to a cached entity or cache item; it is built on one node and applied on a
 * peer to invalidate or refresh that peer's copies. Assigning Object records the entity's type
 * name and, for folder entities, its folder id. Only the data members travel, since the object
 * itself is not one: TypeName, FolderId, CacheId, CacheName, AssumeRemove and ObjectContents. On
 * the peer, Apply resolves the type, invalidates ORM and folder caches by type and id, and then
 * updates or removes the named cache item.
 */
using System;
using TorveNor.Data.DataTypes;
using System.Runtime.Serialization;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Data.Caching;
using TorveNor.Data.ORMapper;
using TorveNor.Utilities;
using TorveNor.ServiceLayer.Services.ConfigurationStorage;
using TorveNor.ServiceLayer.Services.Folder;

namespace TorveNor.ServiceLayer.Services.PeerCache
{
    [DataContract]
    [Writable]
    public class PeerCacheData : IPeerUpdateEvent
    {
        public PeerCacheData()
        {
        }
        [WritableValue]
        [DataMember]
        public string CacheName { get; set; }
        [WritableValue]
        [DataMember]
        public string CacheId { get; set; }
        [WritableValue]
        [DataMember]
        public bool AssumeRemove { get; set; }
        [WritableValue]
        [DataMember]
        public string TypeName
        { 
            get
            {
                return this._typeName;
            }
            set
            {
                this._typeName = value;
            }
        }
        [WritableValue]
        [DataMember]
        public string FolderId { get; set; }
        [WritableValue]
        [DataMember]
        public byte[] ObjectContents { get; set; }

        /// <summary>
        /// Holds the entity only on the node that built the event. It has no DataMember, so a
        /// deserialized instance leaves it null.
        /// </summary>
        private object _o;

        private string _typeName;

        public object Object
        {
            get
            {
                return this._o;
            }
            set
            {
                // A null value clears the held object but keeps any TypeName and FolderId that
                // were set earlier.
                if (value != null)
                {
                    this.TypeName = value.GetType().FullName;
                    if (value is AbstractFolderEntity)
                    {
                        this.FolderId = ((AbstractFolderEntity)value).EntityFolderID;
                    }
                }
                this._o = value;
            }
        }

        public void Apply( string sourceIp )
        {
            Type type = null;
            if (this.TypeName != null)
            {
                type = TypeUtilities.FindTypeByFullName(this.TypeName, true);
                if (type != null)
                {
                    DynamicORM.UpdateGeneration(type);
                }
                if (type != null && typeof(AbstractEntity).IsAssignableFrom(type))
                {
                    DynamicORM.GetCache(typeof(EntityHeaderData)).Remove(this.CacheId);
                }
                // Example: a change to a folder entity with FolderId "f1" first updates the type's
                // generation, then removes its EntityHeaderData entry and clears folder f1's
                // cache. After that it updates the entity caches below.
                if (!string.IsNullOrEmpty(this.FolderId) && type != null && typeof(AbstractFolderEntity).IsAssignableFrom(type))
                {
                    Folder.Folder.ClearCacheForFolder(this.FolderId);
                }
                // This is an exact type match, so a subclass of ElementRegistration does not reach
                // ClearCachesOfId.
                if (type == typeof(ElementRegistration))
                {
                    LocalCaches.ClearCachesOfId(this.CacheId);
                }
            }

            if (type != null && typeof(BaseORMEntity).IsAssignableFrom(type))
            {
                EntityCacheHelper.UpdateAllCaches(type, this.CacheId, UpdateType.Update, null, this.FolderId);
            }

            // This step runs whatever TypeName holds. With AssumeRemove the item is removed;
            // otherwise ObjectContents is passed as its new content.
            if (!string.IsNullOrEmpty(this.CacheName))
            {
                if (this.AssumeRemove)
                {
                    CacheDictionary.RemoveCacheItem(this.CacheName, this.CacheId, sourceIp);
                }
                else
                {
                    CacheDictionary.UpdateCacheItem(this.CacheName, this.CacheId, sourceIp, this.ObjectContents);
                }
            }
        }

        public override string ToString()
        {
            return $"Data Update - TypeName: {this.TypeName}  CacheName: {this.CacheName}  FolderId: {this.FolderId}  CacheId: {this.CacheId}  AssumeRemove: {this.AssumeRemove}";
        }
    }
}
