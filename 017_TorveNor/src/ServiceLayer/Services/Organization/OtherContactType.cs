/*
 * Defines a contact type entity that lives only in its restricted folder, is persisted by the ORM
 * under its own key with a requires-password flag, and is exposed through data contracts. The
 * three-argument constructor chains to the four-argument one with requiresPassword false. Setting
 * EntityName or RequiresPassword raises PropertyChanged, while OtherContactTypeId and
 * EntityDescription do not. The entity offers no actions of its own, and adding new types comes
 * from the folder behavior.
 */
using TorveNor.Data.ORMapper;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Properties;
using TorveNor.ServiceLayer.Actions;
using TorveNor.ServiceLayer.Actions.Common;
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.ServiceLayer.Utilities;
using System;
using System.Runtime.Serialization;


namespace TorveNor.ServiceLayer.Services.Organization
{
    /// <summary>
    /// This class is used to store all of the other contact types. 
    /// </summary>
    [RestrictEntityFolder("OTHER CONTACT TYPE FOLDER")]
    [DataContract]
    [ORMEntity]
    [Exportable]
    [Writable]
    public class OtherContactType : AbstractFolderEntity, System.ComponentModel.INotifyPropertyChanged
    {
        /// <summary>
        /// ORM primary key for the contact type record.
        /// </summary>
        [ORMPrimaryKeyField]
        [WritableValue]
        string otherContactTypeId;
        [PropertyHidden(false)]
        [DataMember]
        public string OtherContactTypeId
        {
            get { return otherContactTypeId; }
            set { otherContactTypeId = value; }
        }
        
        /// <summary>
        /// Leaves the ID and name unset and RequiresPassword false.
        /// </summary>
        public OtherContactType() { }

        /// <summary>
        /// A contact type that needs no password (the built-in types: Skype, Facebook, ...).
        /// </summary>
        public OtherContactType(string otherContactTypeID, string entityName, string entityFolderID)
            : this(otherContactTypeID, entityName, entityFolderID, false)
        {
        }

        /// <summary>
        /// Assigns through the properties, so EntityName and RequiresPassword call
        /// OnPropertyChanged here too, although no handler can be attached yet during construction.
        /// </summary>
        public OtherContactType(
            string otherContactTypeID, 
            string entityName, 
            string entityFolderID,
            bool requiresPassword
        )
        {
            this.OtherContactTypeId = otherContactTypeID;
            this.EntityName = entityName;
            this.EntityFolderID = entityFolderID;
            this.RequiresPassword = requiresPassword;
        }

        /// <summary>
        /// Overridden only to raise PropertyChanged after the base value is set. It is required and
        /// shown first in the Other Contact Type Information group.
        /// </summary>
        [PropertyClassification(new string[]{ "Other Contact Type Information" }, "Name", 0)]
        [RequiredProperty("Name is required")]
        [ExcludeInDescription]
        public override string EntityName
        {
            get { return base.EntityName; }
            set
            {
                base.EntityName = value;
                OnPropertyChanged("EntityName");
            }
        }

        /// <summary>
        /// Stored by the ORM. The serialized value comes through the RequiresPassword property,
        /// which carries DataMember.
        /// </summary>
        [ORMField]
        [WritableValue]
        bool requiresPassword;

        [PropertyHidden(false)]
        public override string EntityDescription
        {
            get { return base.EntityDescription; }
            set { base.EntityDescription = value; }
        }
        
        [DataMember]
        [PropertyClassification(new string[]{ "Other Contact Type Information" }, "Requires Password", 1)]
        public bool RequiresPassword
        {
            get { return requiresPassword; }
            set { requiresPassword = value; OnPropertyChanged("RequiresPassword"); }
        }
        
        /// <summary>
        /// Returns an empty array for any user and any requested action types.
        /// </summary>
        public override BaseActionType[] GetActions(
			AbstractUserContext userContext,
			EntityActionType[] types
		)
        {
            return new BaseActionType[0];
        }

        //implement INotifyPropertyChanged
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Raises the event only when at least one handler is attached.
        /// </summary>
        protected void OnPropertyChanged(string propertyName)
        {
            if (this.PropertyChanged != null)
                this.PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
        }
    }
}
