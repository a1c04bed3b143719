using System;
using System.Runtime.Serialization;
using TorveNor.ServiceLayer.Actions;

namespace TorveNor.ServiceLayer.Services.ConfigurationStorage
{
    /// <summary>
    /// One entry of a designer folder as the designer lists it: an element registration or any
    /// other entity in the folder, with its element types, tags and the action that edits it.
    /// </summary>
    [DataContract]
    public class DesignerFolderItem
    {
        [DataMember]
        public string EntityId { get; set; }

        [DataMember]
        public string EntityTypeName { get; set; }

        [DataMember]
        public string EntityShortTypeName { get; set; }

        [DataMember]
        public string EntityFolderId { get; set; }

        [DataMember]
        public string Name { get; set; }

        [DataMember]
        public string[] ElementType { get; set; }

        [DataMember]
        public string[] Tags { get; set; }

        /// <summary>
        /// The tags joined the way entities store them in all_tags_data.
        /// </summary>
        public string AllTagsData
        {
            get { return Tags == null ? null : String.Join(", ", Tags); }
        }

        [DataMember]
        public bool HasThumbnail { get; set; }

        [DataMember]
        public BaseActionType EditAction { get; set; }

        [DataMember]
        public DateTime CreatedOn { get; set; }

        [DataMember]
        public DateTime ModifiedOn { get; set; }

        [DataMember]
        public string ModifiedBy { get; set; }

        [DataMember]
        public string ShortTypeName { get; set; }

        [DataMember]
        public int ElementOrder { get; set; }

        [DataMember]
        public DateTime? BeginDate { get; set; }

        [DataMember]
        public DateTime? EndDate { get; set; }

        [DataMember]
        public bool Enabled { get; set; }

        [DataMember]
        public string ProjectName { get; set; }
    }
}
