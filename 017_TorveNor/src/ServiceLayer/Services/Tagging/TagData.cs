/*
 * Describes one tag placed on one object and how it is stored. The ORM attributes map the fields
 * to the "tag_data" table, and the DataMember properties expose the same values for serialization.
 */
using System;
using System.Runtime.Serialization;
using TorveNor.Data.ORMapper;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.ServiceLayer.Utilities;

namespace TorveNor.ServiceLayer.Services.Tagging
{
    /// <summary>
    /// One tag set on one object: the tag name, the tagged object's id and type, and an optional note.
    /// </summary>
    [ORMEntity("tag_data")]
    [DataContract]
    [Exportable]
    [Writable]
    public class TagData : BaseORMEntity
    {
        /// <summary>
        /// Primary key; neither constructor sets it.
        /// </summary>
        [ORMPrimaryKeyField]
        [WritableValue]
        private string tagDataId;

        [ORMField]
        [WritableValue]
        private string tag;

        /// <summary>
        /// Stored in the "object_id" column through KeyFieldConverter.
        /// </summary>
        [ORMField("object_id", typeof(KeyFieldConverter))]
        [WritableValue]
        private string objectId;

        /// <summary>
        /// The property comment calls this the full type name; it is stored in the "type_name"
        /// column.
        /// </summary>
        [ORMField("type_name")]
        [WritableValue]
        private string objectType;

        [ORMField("short_type_name")]
        [WritableValue]
        private string objectShortType;

        /// <summary>
        /// Stored through TextFieldConverter; neither constructor sets it.
        /// </summary>
        [ORMField(typeof(TextFieldConverter))]
        [WritableValue]
        private string tagNote;

        public TagData()
        {
        }

        /// <summary>
        /// Fills in the tag and the tagged object's details, leaving the id and the note null.
        /// </summary>
        public TagData(string tag, string objectId, string objectType, string objectShortType)
        {
            this.tag = tag;
            this.objectId = objectId;
            this.objectType = objectType;
            this.objectShortType = objectShortType;
        }

        [DataMember]
        public string TagDataId
        {
            get { return tagDataId; }
            set { tagDataId = value; }
        }

        [DataMember]
        public string Tag
        {
            get { return tag; }
            set { tag = value; }
        }

        [DataMember]
        public string ObjectId
        {
            get { return objectId; }
            set { objectId = value; }
        }

        /// <summary>
        /// Full type name of the tagged object.
        /// </summary>
        [DataMember]
        public string ObjectType
        {
            get { return objectType; }
            set { objectType = value; }
        }

        [DataMember]
        public string ObjectShortType
        {
            get { return objectShortType; }
            set { objectShortType = value; }
        }

        [DataMember]
        public string TagNote
        {
            get { return tagNote; }
            set { tagNote = value; }
        }
    }
}
