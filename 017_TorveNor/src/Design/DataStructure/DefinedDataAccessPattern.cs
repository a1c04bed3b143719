/*
 * Stores an access pattern as a writable, exportable ORM entity in the folder tree: a data type
 * name, an access step name and a list of field names. GetActions adds an edit action that hands a
 * prefilled AccessPatternEditObject to the editor. On save, EditAccessPattern reloads the stored
 * record by id, copies the edited values into it and stores it. The edit works on that freshly
 * fetched copy rather than on this instance.
 */
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using TorveNor;
using TorveNor.Data;
using TorveNor.Data.ORMapper;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.ServiceLayer.Actions;
using TorveNor.ServiceLayer.Actions.Common;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Design;
using TorveNor.Design.ConfigurationStorage;

namespace TorveNor.Design.DataStructure
{
    [Writable]
    [DataContract]
    [ORMEntity]
    [TorveNor.ServiceLayer.Utilities.Exportable]
    public class DefinedDataAccessPattern : AbstractFolderEntity
    {
        [DataMember]
        [WritableValue]
        public string DataTypeName
        {
            get
            {
                return dataTypeName;
            }
            set
            {
                dataTypeName = value;
            }
        }

        /// <summary>
        /// The backing fields carry the ORM and writable attributes, while the properties carry the
        /// data contract.
        /// </summary>
        [WritableValue]
        [ORMField]
        string dataTypeName = null;

        [DataMember]
        [WritableValue]
        public string AccessStepName
        {
            get
            {
                return accessStepName;
            }
            set
            {
                accessStepName = value;
            }
        }

        [WritableValue]
        [ORMField]
        string accessStepName = null;

        [DataMember]
        [WritableValue]
        public string[] FieldNames
        {
            get
            {
                return fieldNames;
            }
            set
            {
                fieldNames = value;
            }
        }

        /// <summary>
        /// Persisted through ORMDataPairFieldConverter rather than as a plain column.
        /// </summary>
        [WritableValue]
        [ORMField(typeof(ORMDataPairFieldConverter))]
        string[] fieldNames;

        [WritableValue]
        [DataMember]
        public string DefinedDataAccessPatternId
        {
            get
            {
                return definedDataAccessPatternId;
            }
            set
            {
                definedDataAccessPatternId = value;
            }
        }

        /// <summary>
        /// Primary key; EditAccessPattern fetches the record by this value.
        /// </summary>
        [WritableValue]
        [ORMPrimaryKeyField]
        string definedDataAccessPatternId = null;

        public override BaseActionType[] GetActions(AbstractUserContext userContext, EntityActionType[] types)
        {
            // Starts from the base actions so the inherited ones stay available.
            List<BaseActionType> rv = new List<BaseActionType>(base.GetActions(userContext, types));

            // With deployment lock enabled, only the base actions are returned and no edit is
            // offered.
            if (Settings.GetSettings().DeploymentLockEnabled)
            {
                return rv.ToArray();
            }

            // The edit object is built from the current values; OK is labeled SAVE ACCESS PATTERN
            // and no cancel name is set.
            rv.Add(new EditObjectAction(
                typeof(global::TorveNor.Design.EntityActions.AccessPatternEditObject),
                "Edit Access Pattern",
                "Edit Access Pattern",
                null,
                "Edit Access Pattern",
                new global::TorveNor.Design.EntityActions.AccessPatternEditObject(this.DefinedDataAccessPatternId, this.DataTypeName, this.AccessStepName, this.FieldNames),
                new SetValueDelegate(this.EditAccessPattern))
            { OkActionName = "SAVE ACCESS PATTERN", CancelActionName = null });

            return rv.ToArray();
        }

        /// <summary>
        /// Expects obj to be an AccessPatternEditObject whose ID names a stored pattern; the record
        /// is refetched so the changes go to the stored copy.
        /// </summary>
        private void EditAccessPattern(AbstractUserContext usercontext, object obj)
        {
            global::TorveNor.Design.EntityActions.AccessPatternEditObject apInfo = obj as global::TorveNor.Design.EntityActions.AccessPatternEditObject;
            ORM<DefinedDataAccessPattern> ormForThis = new ORM<DefinedDataAccessPattern>();
            DefinedDataAccessPattern existingAp = ormForThis.Fetch(apInfo.ID, false, false);
            existingAp.AccessStepName = apInfo.AccessStepName;
            existingAp.DataTypeName = apInfo.DataTypeName;
            existingAp.FieldNames = apInfo.Fields;
            // The entity name follows the access step name, so renaming the step also renames the
            // entity.
            existingAp.EntityName = apInfo.AccessStepName;
            existingAp.Store();


        }
    }
}
