/*
 * Describes a root folder node as an entity that is stored through the ORM, serialized by data
 * contract and shown in a property grid. Each stored value lives in a private field marked
 * WritableValue and ORMField. A public property exposes that field with DataMember and places it
 * in the "Settings" group at a fixed position. The name and description overrides only change the
 * attributes on the base members. The id field is the ORM primary key and is hidden from the grid.
 */
using System;
using TorveNor.Data.ORMapper;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Properties;
using TorveNor.ServiceLayer.Utilities;
using System.Runtime.Serialization;

namespace TorveNor.ServiceLayer.Services.RootNodes
{
    [DataContract]
    [ORMEntity]
    [Writable]
    [Exportable]
    public abstract class AbstractRootNode : AbstractFolderEntity
    {
        /// <summary>
        /// Defaults to true, so a node built in code is enabled until IsEnabled is set otherwise.
        /// </summary>
        [WritableValue]
        [ORMField]
        bool isEnabled = true;

        /// <summary>
        /// Primary key for the ORM. Nothing in this class generates or checks it, so it stays null
        /// until a caller assigns Id.
        /// </summary>
        [WritableValue]
        [ORMPrimaryKeyField]
        string id;

        [DataMember]
        [PropertyHidden]
        public string Id { 
            get{ 
                return id; 
            } 
            set{ 
                id = value; 
            } 
        }

        [DataMember]
        [PropertyClassification(new string[] { "Settings" }, "Is Enabled", 1)]
        public bool IsEnabled
        {
            get
            {
                return isEnabled;
            }

            set
            {
                isEnabled = value;
            }
        }

        [WritableValue]
        [ORMField]
        string overrideName;
        [DataMember]
        [PropertyClassification(new string[] { "Settings" }, "Override Name", 2)]
        public string OverrideName
        {
            get
            {
                return overrideName;
            }

            set
            {
                overrideName = value;
            }
        }

        /// <summary>
        /// Overridden only to place the inherited description in the Settings group at position 3;
        /// reads and writes pass straight to the base.
        /// </summary>
        [DataMember]
        [PropertyClassification(new string[] { "Settings" }, "Description", 3)]
        public override string EntityDescription
        {
            get
            {
                return base.EntityDescription;
            }

            set
            {
                base.EntityDescription = value;
            }
        }

        /// <summary>
        /// Overridden only to hide the inherited name from the grid while still marking it as a
        /// data member; the value stays in the base.
        /// </summary>
        [DataMember]
        [PropertyHidden]
        public override string EntityName
        {
            get
            {
                return base.EntityName;
            }

            set
            {
                base.EntityName = value;
            }
        }

        [WritableValue]
        [ORMField]
        int folderIndex;
        [DataMember]
        [PropertyClassification(new string[] { "Settings" }, "Folder Index", 4)]
        public int FolderIndex
        {
            get
            {
                return this.folderIndex;
            }

            set
            {
                this.folderIndex = value;
            }
        }

        [WritableValue]
        [ORMField]
        FolderPosition folderPosition;
        [DataMember]
        [PropertyClassification(new string[] { "Settings" }, "Folder Position", 5)]
        public FolderPosition FolderPosition
        {
            get
            {
                return folderPosition;
            }

            set
            {
                folderPosition = value;
            }
        }
    }
}
