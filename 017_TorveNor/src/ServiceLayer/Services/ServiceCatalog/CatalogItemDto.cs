/*
 * Flattens either a folder or a service catalog item into one serializable catalog entry, with
 * Type recording which kind it came from. Id holds the folder id or the service catalog id to
 * match, so readers must check Type before using it.
 */
using TorveNor.Design;
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.ServiceLayer.Services.Image;
using System;
using System.Runtime.Serialization;

using NorbeTix.UI.Utilities;

namespace TorveNor.ServiceLayer.Services.ServiceCatalog
{
    [DataContract]
    public class CatalogItemDto : IColor
    {
        public CatalogItemDto(Folder.Folder folder)
        {
            Title = folder.FolderName;
            Type = CatalogItemType.Folder;
            Description = folder.EntityDescription;
            // A folder only supplies a color name, so a new DesignerColor is built around it.
            Color = new DesignerColor
            {
                ColorName = folder.GetColor()
            };
            Id = folder.FolderID;
            
        }
        /// <summary>
        /// Items also carry their image and report folder id, which stay null for folder entries.
        /// </summary>
        public CatalogItemDto(ServiceCatalogItem item)
        {
            Title = item.EntityName;
            Type = CatalogItemType.Item;
            Description = item.EntityDescription;
            Color = item.Color;
            ImageInfo = item.ImageInfo;
            ReportFolderId = item.ReportFolderId;
            Type = CatalogItemType.Item;
            Id = item.ServiceCatalogId;
        }

        [DataMember]
        public string Id { get; set; }
        [DataMember]
        public string Title { get; set; }
        [DataMember]
        public string Description { get; set; }
        [DataMember]
        public string ReportFolderId { get; set; }
        [DataMember]
        public CatalogItemType Type { get; set; }
        [DataMember]
        public DesignerColor Color { get; set; }
        [DataMember]
        public ImageInfo ImageInfo { get; set; }
    }


}
