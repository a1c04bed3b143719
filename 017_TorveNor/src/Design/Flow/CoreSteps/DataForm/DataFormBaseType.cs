/*
 * Abstract persisted base for data form records kept in a folder. Each record has a string primary
 * key, its field values as a serialized byte array, and the id of a flow used to edit it.
 * GetActions offers edit, delete and copy only when that edit flow id is set.
 */
using System.Runtime.Serialization;
using TorveNor.Data.ORMapper;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Properties;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Actions;
using TorveNor.ServiceLayer.Services.ConfigurationStorage;
using TorveNor.ServiceLayer.Services.ContextData;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.ServiceLayer.Actions.Common;
using TorveNor.Utilities;
using System.Collections.Generic;

namespace TorveNor.Design.Flow.CoreSteps.DataForm
{
    [ORMEntity]
    [DataContract]
    [Writable]
    public abstract class DataFormBaseType : AbstractFolderEntity
    {
        /// <summary>
        /// Only the parameterised constructor sets this; the parameterless one leaves it null.
        /// </summary>
        private readonly string _definitionId;

        public DataFormBaseType(string definitionId)
        {
            this._definitionId = definitionId;
        }

        public DataFormBaseType() : base()
        { }

        [WritableValue]
        [ORMPrimaryKeyField]
        private string id;

        [WritableValue]
        [ORMField]
        private byte[] allDataValuesSerialized;

        [WritableValue]
        [ORMField]
        private string autoEditFlowId;

        [DataMember]
        public string Id
        {
            get { return id; }
            set { id = value; }
        }
        
        [ExcludeInDescription]
        [PropertyHidden]
        [DataMember]
        public byte[] AllDataValuesSerialized
        {
            get { return allDataValuesSerialized; }
            set { allDataValuesSerialized = value; }
        }

        [ExcludeInDescription]
        [PropertyHidden]
        [DataMember]
        public string AutoEditFlowId
        {
            get { return autoEditFlowId; }
            set { autoEditFlowId = value; }
        }

        /// <summary>
        /// An empty or null AutoEditFlowId yields an empty array, so such records get no edit,
        /// delete or copy actions here. Edit runs the edit flow with this record's id and folder
        /// id, the same two data keys the add actions pass.
        /// </summary>
        public override BaseActionType[] GetActions(AbstractUserContext userContext, EntityActionType[] types)
        {
            List<BaseActionType> actions = new List<BaseActionType>();

            if (!string.IsNullOrEmpty(AutoEditFlowId))
            {
                actions.Add(new RunFlowWithDataAction("Edit", null, null, AutoEditFlowId, new DataPair[] {
                            new DataPair(DataFormUtility.DATA_FORM_ENTITY_ID, id),
                            new DataPair(DataFormUtility.DATA_FORM_FOLDER_ID, this.EntityFolderID)
                        }, false));
                actions.Add(new DeleteEntityAction(this.GetType(), "Delete", null));
                // Copy stores a copy of this record under a new id, leaving this record as it is.
                actions.Add(new SimpleAction("Copy", null, (context, entityId) =>
                {
                    // The lambda ignores its context and entityId arguments and copies the
                    // instance whose actions were listed.
                    DataFormBaseType copy = (DataFormBaseType)GetEditCopy();
                    copy.Id = SequentialGuid.NewGuid().ToString();
                    copy.Store();
                }));
            }

            return actions.ToArray();
        }
    }
}
